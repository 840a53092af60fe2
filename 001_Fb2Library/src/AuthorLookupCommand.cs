/*
 * Looks up an existing author row by running a fixed series of queries on the supplied DbManager
 * and returning the first row found, or null when no query matches. Both overrides of the
 * AuthorCache hooks follow the same four-step shape. FindAuthorByName uses named command
 * constants, while FindAuthorByNameAlt gets its command texts from StringTable.ejy by number. The
 * export attributes with a non-shared policy give each MEF import its own instance.
 */
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using BLToolkit.Data;
using System.ComponentModel.Composition;

#pragma warning disable 1591

[Export(typeof(AuthorLookupCommand))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class AuthorLookupCommand : AuthorCache {
	/// <summary>
	/// The first query binds all four name parts exactly as given, nulls included. The next two
	/// drop the nickname and send an empty string when the middle name is null. Each step runs only
	/// when every step before it returned no row.
	/// </summary>
	protected override Author FindAuthorByName(IAuthorInfoNode authorInfo, DbManager dbManager)
	{
		var authorEntity = dbManager.SetCommand(
			SELECT_AUTHOR_BY_AUTHOR_INFO_LOCAL,
			dbManager.Parameter(PARAM_FIRST_NAME, authorInfo.FirstName),
			dbManager.Parameter(PARAM_MIDDLE_NAME, authorInfo.MiddleName),
			dbManager.Parameter(PARAM_LAST_NAME, authorInfo.LastName),
			dbManager.Parameter(PARAM_NICK_NAME, authorInfo.NickName)).ExecuteObject<Author>();
		if (authorEntity != null)
			return authorEntity;
		authorEntity = dbManager.SetCommand(
			SELECT_AUTHOR_LOCAL,
			dbManager.Parameter(PARAM_FIRST_NAME, authorInfo.FirstName),
			dbManager.Parameter(PARAM_MIDDLE_NAME, authorInfo.MiddleName ?? string.Empty),
			dbManager.Parameter(PARAM_LAST_NAME, authorInfo.LastName)).ExecuteObject<Author>();
		if (authorEntity != null)
			return authorEntity;
		authorEntity = dbManager.SetCommand(
			SELECT_AUTHOR,
			dbManager.Parameter(PARAM_FIRST_NAME, authorInfo.FirstName),
			dbManager.Parameter(PARAM_MIDDLE_NAME, authorInfo.MiddleName ?? string.Empty),
			dbManager.Parameter(PARAM_LAST_NAME, authorInfo.LastName)).ExecuteObject<Author>();
		if (authorEntity != null)
			return authorEntity;
		// The nickname query is the last resort. It runs only when both first and last names are
		// null or empty and a nickname is present. For example, FirstName null, LastName "" and
		// NickName "X" reach it, but FirstName "A" does not.
		if (string.IsNullOrEmpty(authorInfo.FirstName) && string.IsNullOrEmpty(authorInfo.LastName) && !string.IsNullOrEmpty(authorInfo.NickName))
		{
			authorEntity = dbManager.SetCommand(
				SELECT_AUTHOR_BY_NICKNAME,
				dbManager.Parameter(PARAM_NICK_NAME, authorInfo.NickName)).ExecuteObject<Author>();
			if (authorEntity != null)
				return authorEntity;
		}
		// Null means no step matched, including the case where the nickname step was skipped.
		return null;
	}

	/// <summary>
	/// Mirrors FindAuthorByName step for step: the same parameters, the same null-to-empty middle
	/// name rule and the same nickname condition.
	/// </summary>
	protected override Author FindAuthorByNameAlt(IAuthorInfoNode authorInfo, DbManager dbManager)
	{
		var authorEntity = dbManager.SetCommand(
			StringTable.ejy(2004115883),
			dbManager.Parameter(PARAM_FIRST_NAME, authorInfo.FirstName),
			dbManager.Parameter(PARAM_MIDDLE_NAME, authorInfo.MiddleName),
			dbManager.Parameter(PARAM_LAST_NAME, authorInfo.LastName),
			dbManager.Parameter(PARAM_NICK_NAME, authorInfo.NickName)).ExecuteObject<Author>();
		if (authorEntity != null)
			return authorEntity;
		authorEntity = dbManager.SetCommand(
			StringTable.ejy(2004115567),
			dbManager.Parameter(PARAM_FIRST_NAME, authorInfo.FirstName),
			dbManager.Parameter(PARAM_MIDDLE_NAME, authorInfo.MiddleName ?? string.Empty),
			dbManager.Parameter(PARAM_LAST_NAME, authorInfo.LastName)).ExecuteObject<Author>();
		if (authorEntity != null)
			return authorEntity;
		authorEntity = dbManager.SetCommand(
			StringTable.ejy(2004115704),
			dbManager.Parameter(PARAM_FIRST_NAME, authorInfo.FirstName),
			dbManager.Parameter(PARAM_MIDDLE_NAME, authorInfo.MiddleName ?? string.Empty),
			dbManager.Parameter(PARAM_LAST_NAME, authorInfo.LastName)).ExecuteObject<Author>();
		if (authorEntity != null)
			return authorEntity;
		if (string.IsNullOrEmpty(authorInfo.FirstName) && string.IsNullOrEmpty(authorInfo.LastName) && !string.IsNullOrEmpty(authorInfo.NickName))
		{
			authorEntity = dbManager.SetCommand(
				StringTable.ejy(2004119536),
				dbManager.Parameter(PARAM_NICK_NAME, authorInfo.NickName)).ExecuteObject<Author>();
			if (authorEntity != null)
				return authorEntity;
		}
		return null;
	}
}

/*
 * Maps an author row from the Authors table onto the author-info interface used elsewhere. Only
 * the ID and the three name parts carry column attributes, so NickName, Id and AuthorInfo are held
 * only in memory. Homepage and Email both hand back one shared empty list. DisplayName builds a
 * readable name from whichever name parts are present.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Fb2Library.ObjectModel;

[Table(Name = "Authors")]
sealed class AuthorRecord
    : IAuthorInfoNode
{
    /// <summary>
    /// A shared zero-length array, so callers of Homepage and Email get the same instance; being an
    /// array, it throws NotSupportedException on Add or Remove.
    /// </summary>
    static readonly IList<string> _NoEmails = new string[0];
    string m_FirstName;
    string m_MiddleName;
    string m_LastName;
    string m_NickName;
    int m_AuthorId;
    string m_Id;
    string m_AuthorInfo;

    [Column( Name = "AuthorID" )]
    public int AuthorId
    {
        get { return m_AuthorId; }
        set { m_AuthorId = value; }
    }

    [Column( Name = "FirstName" )]
    public string FirstName
    {
        get { return m_FirstName; }
        set { m_FirstName = value; }
    }

    [Column( Name = "MiddleName" )]
    public string MiddleName
    {
        get { return m_MiddleName; }
        set { m_MiddleName = value; }
    }

    [Column( Name = "LastName" )]
    public string LastName
    {
        get { return m_LastName; }
        set { m_LastName = value; }
    }

    public string NickName
    {
        get { return m_NickName; }
        set { m_NickName = value; }
    }

    public string Id
    {
        get { return m_Id; }
        set { m_Id = value; }
    }

    public string AuthorInfo
    {
        get { return m_AuthorInfo; }
        set { m_AuthorInfo = value; }
    }

    public IList<string> Homepage
    {
        get { return _NoEmails; }
    }

    public IList<string> Email
    {
        get { return _NoEmails; }
    }

    [Localizable( false )]
    public string DisplayName
    {
        get
        {
            // With both first and last names, the order is last, first, middle; for example Last
            // "Smith", First "Ann" and an empty middle format to "Smith Ann " and trim to "Smith
            // Ann".
            if( !string.IsNullOrEmpty( m_FirstName ) && !string.IsNullOrEmpty( m_LastName ) )
                return string.Format( "{0} {1} {2}", m_LastName, m_FirstName, m_MiddleName ).Trim();

            // Only the last name is used here, even if a middle name is set.
            if( string.IsNullOrEmpty( m_FirstName ) && !string.IsNullOrEmpty( m_LastName ) )
                return m_LastName.Trim();

            if( !string.IsNullOrEmpty( m_FirstName ) && string.IsNullOrEmpty( m_LastName ) )
                return string.Format( "{0} {1}", m_FirstName, m_MiddleName ).Trim();

            // The middle name is shown alone only when both first and last are empty.
            if( string.IsNullOrEmpty( m_FirstName ) && string.IsNullOrEmpty( m_LastName ) && !string.IsNullOrEmpty( m_MiddleName ) )
                return m_MiddleName.Trim();

            // The nickname is reached only when first, last and middle names are all empty.
            if( string.IsNullOrEmpty( m_FirstName ) && string.IsNullOrEmpty( m_LastName ) && !string.IsNullOrEmpty( m_NickName ) )
                return m_NickName.Trim();

            // Returned when all four parts are null or empty.
            return "[Nothing]";
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;

using Fb2Library.Localization;

namespace Fb2Library
{
	/// <summary>
	/// Представляет элемент значений для фильтра Root в главном поисковом
	/// модуле приложения.
	/// </summary>
	public class TopLayerFolder : LibraryRoot
	{
		/// <summary>
		/// Содержит название корневого элемента, используемое для фильтра Root.
		/// </summary>
		private readonly string m_title;

		/// <summary>
		/// Инициализирует новый экземпляр класса TopLayerFolder.
		/// </summary>
		/// <param name="key">Ключ локализации корневого элемента.</param>
		/// <param name="title">Незалоканизированное название корневого элемента.</param>
		/// <param name="folders">Вложенные элементы корневого элемента.</param>
		public TopLayerFolder(String key, [Localizable(false)] string title, IEnumerable<AbstractFolderViewModel> folders)
			: base(key, folders)
		{
			m_title = title;
			// Root items open expanded, showing their folders at once.
			IsExpanded = true;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса TopLayerFolder.
		/// </summary>
		/// <param name="key">Незалоканизированное название корневого элемента.</param>
		public TopLayerFolder(String key)
		{
			// The key itself becomes the shown name; the base is built by its parameterless
			// constructor, so no folders are passed.
			m_title = key;
			IsExpanded = true;
		}

		/// <summary>
		/// Получает значение, отображаемое в поле ввода элемента.
		/// </summary>
		public override string Name
		{
			// Returned as given; nothing is looked up through the key here.
			get { return m_title; }
		}
	}
}

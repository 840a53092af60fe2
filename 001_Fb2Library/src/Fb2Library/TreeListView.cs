using System;
using System.Windows;
using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// Представляет класс, управляющий информацией, необходимой для отображения
	/// иерархического списка, который состоит из колонок с различной информацией
	/// в графическом интерфейсе пользователя.
	/// </summary>
	public class TreeListView : TreeView
	{
		private GridViewColumnCollection m_columns;

		/// <summary>
		/// Выполняет инициализацию статичной области класса TreeListView.
		/// </summary>
		static TreeListView()
		{
			// Without this override the control takes the TreeView default style instead of one
			// keyed by TreeListView.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView),
				new FrameworkPropertyMetadata(typeof(TreeListView)));
		}

		/// <summary>
		/// Создаёт или определяет пользовательский элемент, которым является
		/// TreeListViewItem.
		/// </summary>
		/// <returns>Новый экземпляра класса TreeListViewItem.</returns>
		protected override DependencyObject GetContainerForItemOverride()
		{
			// Each item that is not already a TreeListViewItem gets wrapped in a new one.
			return new TreeListViewItem();
		}

		/// <summary>
		/// Определяет, является ли заданный элемент (или подходит ли он для
		/// использования в качестве элемента) сервисным контейнером объектов 
		/// определённого типа.
		/// </summary>
		/// <param name="item">Проверяемый на соответствие элемент.</param>
		/// <returns>Версия true, если заданный элемент является (или подходит
		/// для использования в качестве элемента) сервисным контейнером объектов
		/// определённого типа; в противном случае false.</returns>
		protected override Boolean IsItemItsOwnContainerOverride(Object item)
		{
			return item is TreeListViewItem;
		}

		/// <summary>
		/// Получает коллекцию объектов колонок элемента TreeView.
		/// </summary>
		public GridViewColumnCollection Columns
		{
			get
			{
				if (m_columns == null)
				{
					// Created on first read and kept, so XAML can fill it through the getter
					// without a setter.
					m_columns = new GridViewColumnCollection();
				}
				return m_columns;
			}
		}
  }
}

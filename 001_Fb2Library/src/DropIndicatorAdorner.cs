/*
 * Draws a dragged element in the adorner layer of the element it is attached to and moves it with
 * the mouse. The constructor adds it to the layer at once, and Detach removes it. Setting
 * MousePosition makes the layer update, so GetDesiredTransform shifts the one visual child to the
 * new point. Hit testing is off, so the indicator does not hide drop targets under the pointer.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

internal sealed class DropIndicatorAdorner : System.Windows.Documents.Adorner
{
	private readonly System.Windows.Documents.AdornerLayer adornerLayer;
	private readonly System.Windows.UIElement draggedElement;
	private System.Windows.Point mousePosition;
	public DropIndicatorAdorner(System.Windows.UIElement attachTo, System.Windows.UIElement draggedElement) : base(attachTo)
	{
		this.adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(attachTo);
		this.adornerLayer.Add(this);
		this.draggedElement = draggedElement;
		this.IsHitTestVisible = false;
	}
	public System.Windows.Point MousePosition
	{
		get
		{
			return this.mousePosition;
		}
		set
		{
			// An unchanged position skips the layer update.
			if (this.mousePosition != value)
			{
				this.mousePosition = value;
				this.adornerLayer.Update(base.AdornedElement);
			}
		}
	}
	protected override int VisualChildrenCount
	{
		get
		{
			return 1;
		}
	}
	public void Detach()
	{
		this.adornerLayer.Remove(this);
	}
	protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
	{
		this.draggedElement.Arrange(new System.Windows.Rect(finalSize));
		return finalSize;
	}
	public override System.Windows.Media.GeneralTransform GetDesiredTransform(System.Windows.Media.GeneralTransform transform)
	{
		System.Windows.Media.GeneralTransformGroup generalTransformGroup = new System.Windows.Media.GeneralTransformGroup();
		generalTransformGroup.Children.Add(base.GetDesiredTransform(transform));
		// The element is offset 4 units up and left of the pointer. A mouse at (100,50) puts its
		// corner at (96,46).
		generalTransformGroup.Children.Add(new System.Windows.Media.TranslateTransform(this.MousePosition.X - 4.0, this.MousePosition.Y - 4.0));
		return generalTransformGroup;
	}
	protected override System.Windows.Media.Visual GetVisualChild(int index)
	{
		// With VisualChildrenCount fixed at 1, every index returns the dragged element.
		return this.draggedElement;
	}
	protected override System.Windows.Size MeasureOverride(System.Windows.Size finalSize)
	{
		this.draggedElement.Measure(finalSize);
		return this.draggedElement.DesiredSize;
	}
}

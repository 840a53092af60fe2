/*
 * Code-behind for a loading indicator that exposes bindable loading text and starts or stops its
 * storyboard depending on whether the control is visible.
 */
using System.Windows;

namespace Fb2Library {
	public partial class LoadingAnimation {
		private System.Windows.Media.Animation.Storyboard _storyboard;

		public LoadingAnimation() {
			InitializeComponent();
			_storyboard = (System.Windows.Media.Animation.Storyboard)Resources["PlayAnimation"];
			DataContext = this;
		}

		public static readonly DependencyProperty LoadingTextProperty =
			DependencyProperty.Register("LoadingText", typeof(string), typeof(LoadingAnimation),
			                            new UIPropertyMetadata("Загрузка..."));

		public string LoadingText {
			get { return (string)GetValue(LoadingTextProperty); }
			set { SetValue(LoadingTextProperty, value); }
		}

		private void OnInitialized(object sender, DependencyPropertyChangedEventArgs e) {
			if (IsVisible)
				_storyboard.Begin(this, true);
			else
				_storyboard.Stop(this);
		}
	}
}

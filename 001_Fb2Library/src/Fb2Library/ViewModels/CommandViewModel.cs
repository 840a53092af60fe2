/*
 * Holds the display data for one menu command: title, description, command and two image strings,
 * each setter notifying through ViewModelBase only when the value changes.
 */
namespace Fb2Library.ViewModels
{
  using System.Windows.Input;

  public class CommandViewModel : ViewModelBase
  {
    #region Fields

    private object title;
    private object description;
    private ICommand command;

    private string largeImage;
    private string smallImage;

    #endregion

    #region Properties

    public object Title
    {
      get
      {
        return this.title;
      }
      set
      {
        // Title is typed object, so != compares references: an equal but separately built string
        // with the same text still raises a change.
        if (this.title != value)
        {
          this.title = value;
          OnPropertyChanged("Title");
        }
      }
    }

    public object Description
    {
      get
      {
        return this.description;
      }
      set
      {
        if (this.description != value)
        {
          this.description = value;
          OnPropertyChanged("Description");
        }
      }
    }

    public ICommand Command
    {
      get
      {
        return this.command;
      }
      set
      {
        if (this.command != value)
        {
          this.command = value;
          OnPropertyChanged("Command");
        }
      }
    }

    public string LargeImage
    {
      get
      {
        return this.largeImage;
      }
      set
      {
        // For the string properties != compares text, so assigning the same text again raises no
        // notification.
        if (this.largeImage != value)
        {
          this.largeImage = value;
          OnPropertyChanged("LargeImage");
        }
      }
    }

    public string SmallImage
    {
      get
      {
        return this.smallImage;
      }
      set
      {
        if (this.smallImage != value)
        {
          this.smallImage = value;
          OnPropertyChanged("SmallImage");
        }
      }
    }

    #endregion
  }
}

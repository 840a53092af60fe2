/*
 * Turns the commands exported under "ApplicationMenu.NewItemCommand" into menu entries for the
 * new-item tab, built once on the first read of ViewModels from whatever Commands holds then.
 * Entries follow the import order, with optional separators between groups.
 */
namespace Fb2Library.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel.Composition;
  using System.Windows.Input;

  [Export(typeof(NewItemTabViewModel))]
  internal sealed class NewItemTabViewModel
  {
    private IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands;
    private readonly Lazy<ObservableCollection<object>> viewModels;

    public NewItemTabViewModel()
    {
      // Deferred so MEF can set Commands first; a later recomposition does not rebuild the cached
      // collection.
      this.viewModels = new Lazy<ObservableCollection<object>>(GetCommandCollection);
    }

    [ImportMany("ApplicationMenu.NewItemCommand", typeof(ICommand), AllowRecomposition = true)]
    public IEnumerable<Lazy<ICommand, ICommandMetadataView>> Commands
    {
      get
      {
        return this.commands;
      }

      set
      {
        this.commands = value;
      }
    }

    public IEnumerable<object> ViewModels
    {
      get { return this.viewModels.Value; }
    }

    private ObservableCollection<object> GetCommandCollection()
    {
      ObservableCollection<object> coll = new ObservableCollection<object>();

      // With no imports yet the collection stays empty.
      if (this.commands != null)
      {
        foreach (Lazy<ICommand, ICommandMetadataView> command in this.commands)
        {
          CommandViewModel vm = new CommandViewModel();
          vm.Title = MetadataExtensions.GetValue<string>(command.Metadata.LabelTitle);
          vm.Description = MetadataExtensions.GetValue<string>(command.Metadata.LabelDescription);
          string largeImageSource = MetadataExtensions.GetValue<string>(command.Metadata.LargeImageSource);
          if (!string.IsNullOrEmpty(largeImageSource))
          {
            Uri url = new Uri(largeImageSource, UriKind.RelativeOrAbsolute);
            if (!url.IsAbsoluteUri)
            {
              Uri app = new Uri("pack://application:,,,/");
              url = new Uri(app, url);
            }

            vm.LargeImage = url.ToString();
          }

          // A command whose metadata sets BeginGroup gets a CommandSeparatorViewModel placed just
          // before it, which is why the collection holds object rather than CommandViewModel.
          if (MetadataExtensions.GetValue<bool>(command.Metadata.BeginGroup))
          {
            coll.Add(new CommandSeparatorViewModel());
          }

          vm.Command = command.Value;
          coll.Add(vm);
        }
      }

      return coll;
    }
  }
}

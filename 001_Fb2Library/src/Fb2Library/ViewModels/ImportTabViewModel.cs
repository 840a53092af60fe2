/*
 * Turns the commands exported under "ApplicationMenu.ImportCommand" into CommandViewModel entries
 * for the import tab. The list is built once, on the first read of ViewModels, from whatever
 * Commands holds then.
 */
namespace Fb2Library.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel.Composition;
  using System.Windows.Input;

  [Export(typeof(ImportTabViewModel))]
  internal sealed class ImportTabViewModel
  {
    private IEnumerable<Lazy<ICommand, ICommandMetadataView>> commands;
    private readonly Lazy<ObservableCollection<CommandViewModel>> viewModels;

    public ImportTabViewModel()
    {
      // Deferred so MEF can set Commands first; a later recomposition replaces Commands but does
      // not rebuild the cached collection.
      this.viewModels = new Lazy<ObservableCollection<CommandViewModel>>(GetCommandCollection);
    }

    [ImportMany("ApplicationMenu.ImportCommand", typeof(ICommand), AllowRecomposition = true)]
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

    public IEnumerable<CommandViewModel> ViewModels
    {
      get { return this.viewModels.Value; }
    }

    private ObservableCollection<CommandViewModel> GetCommandCollection()
    {
      ObservableCollection<CommandViewModel> coll = new ObservableCollection<CommandViewModel>();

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

          // Reading Value makes MEF create the exported command instance.
          vm.Command = command.Value;
          coll.Add(vm);
        }
      }

      return coll;
    }
  }
}

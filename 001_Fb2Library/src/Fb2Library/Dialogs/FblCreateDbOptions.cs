/*
 * Database-creation options that list the Modes key/value pairs as WorkModes, sorted by ascending
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fb2Library.ViewModels;

namespace Fb2Library.Dialogs
{
    class FblCreateDbOptions : CreateDbOptions
    {
        readonly Dictionary<int, BookStorageMode> _WorkModes;

        public override IEnumerable WorkModes { get { return from pair in Modes.AsEnumerable() orderby pair.Key select pair; } }
    }
}

/*
 * This test checks that option groups exported through MEF expose metadata whose names come either
 * from a resource or from the attribute text, together with the positions asserted for each group.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Xunit;

namespace Fb2Library.Tests
{
    public class OptionsGroupTests
    {
        // As OptionsDialog.ResolveGroupMetadataByType asks the container for a group.
        private static IOptionsGroupMetadata Resolve(CompositionContainer container, Type optionsGroupType)
        {
            // The group's type serves as the contract, and a null contract name keeps the type's
            // default. Single throws if the catalog yields zero or several exports for it.
            return (IOptionsGroupMetadata)container.GetExports(optionsGroupType, typeof(IOptionsGroupMetadata), null).Single().Metadata;
        }

        [Fact]
        public void GroupNamesComeFromTheMessagesResourceOrAsWritten()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(GeneralOptionsGroup), typeof(NetworkOptionsGroup), typeof(MiscOptionsGroup)));

            IOptionsGroupMetadata general = Resolve(container, typeof(GeneralOptionsGroup));
            IOptionsGroupMetadata network = Resolve(container, typeof(NetworkOptionsGroup));
            IOptionsGroupMetadata misc = Resolve(container, typeof(MiscOptionsGroup));

            Assert.Equal("General", general.GroupName);
            // General and Miscellaneous carry different ordering positions, -1 and int.MaxValue,
            // as asserted for each.
            Assert.Equal(-1, general.GroupPosition);
            Assert.Equal("Network", network.GroupName);
            Assert.Equal("Miscellaneous", misc.GroupName);
            Assert.Equal(int.MaxValue, misc.GroupPosition);
        }
    }
}

// BLToolkit: a working replacement over linq2db. The program imports these namespaces without using anything in
// them; each holds one placeholder type so the imports resolve.
namespace BLToolkit
{
	internal static class Placeholder
	{
	}
}

namespace BLToolkit.Configuration
{
	internal static class Placeholder
	{
	}
}

namespace BLToolkit.EditableObjects
{
	internal static class Placeholder
	{
	}
}

namespace BLToolkit.Reflection.Extension
{
	internal static class Placeholder
	{
	}
}

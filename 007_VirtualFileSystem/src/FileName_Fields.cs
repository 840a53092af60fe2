namespace VirtualFileSystem
{
	public struct FileName_Fields
	{
		/// <summary>
        ///  file name seperator
		/// </summary>
		public readonly static char SEPARATOR_CHAR = '/';
		
		/// <summary>
        ///  file name seperator as String
		/// </summary>
        public readonly static string SEPARATOR = "" + SEPARATOR_CHAR;
		
		/// <summary>
        ///  root path
		/// </summary>
		public readonly static string ROOT_PATH = SEPARATOR;
	}
}

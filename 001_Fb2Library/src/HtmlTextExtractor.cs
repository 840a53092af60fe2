/*
 * Strips HTML markup down to plain text and tidies line breaks in plain text, using only static
 * members. ExtractText narrows the input to the body element when one is present. It then walks
 * the text one character at a time with a set of flags that drop comments, noscript, script and
 * style blocks and every tag, writing a space wherever a tag closes. Afterwards it can rewrite
 * entities from the fixed EntityReplacements table and decode small decimal entities. The table is
 * built once by the static constructor and only read afterwards, while ConvertLineBreakTags works
 * on its own, turning every break into a CR and capping blank lines and tabs with regular
 * expressions.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

internal sealed class HtmlTextExtractor
{
	/// <summary>
	/// Ordered pairs of entity text and replacement text. ExtractText applies them one after
	/// another with StringBuilder.Replace, which is ordinal and case-sensitive, so each spelling
	/// must be listed separately, as with both "&amp;lf;" and "&amp;LF;" or "&amp;#xd;" and
	/// "&amp;#x0D;".
	/// </summary>
	private static readonly string[][] EntityReplacements;

	/// <summary>
	/// Runs once, before the class is first used, so every call to ExtractText sees the finished
	/// table.
	/// </summary>
	static HtmlTextExtractor()
	{
		// The array length must equal the highest index plus one. A slot left unfilled stays null,
		// and ExtractText would then throw when it reads pair[0] during the replacement loop.
		string[][] map = new string[252][];
		// Indices 0 to 8 replace their entities with an ordinary ASCII space.
		map[0] = new string[]
		{
			"&nbsp;",
			" "
		};
		map[1] = new string[]
		{
			"&#8194;",
			" "
		};
		map[2] = new string[]
		{
			"&ensp;",
			" "
		};
		map[3] = new string[]
		{
			"&#8195;",
			" "
		};
		map[4] = new string[]
		{
			"&emsp;",
			" "
		};
		map[5] = new string[]
		{
			"&#x0009;",
			" "
		};
		map[6] = new string[]
		{
			"&Tab;",
			" "
		};
		// The "&amp;" forms cover entities that were escaped twice in the source, such as
		// "&amp;Tab;". These are matched literally, and "&amp;" itself is never unescaped.
		map[7] = new string[]
		{
			"&amp;#x0009;",
			" "
		};
		map[8] = new string[]
		{
			"&amp;Tab;",
			" "
		};
		// Indices 60 to 90 continue the space group, covering decimal, hex and named spellings
		// that all become an ordinary space.
		map[9] = new string[]
		{
			"&#16;",
			""
		};
		map[10] = new string[]
		{
			"&#x10;",
			""
		};
		map[11] = new string[]
		{
			"&DLE;",
			""
		};
		map[12] = new string[]
		{
			"&#17;",
			""
		};
		map[13] = new string[]
		{
			"&#x11;",
			""
		};
		map[14] = new string[]
		{
			"&DC1;",
			""
		};
		map[15] = new string[]
		{
			"&#18;",
			""
		};
		map[16] = new string[]
		{
			"&#x12;",
			""
		};
		map[17] = new string[]
		{
			"&DC2;",
			""
		};
		map[18] = new string[]
		{
			"&#19;",
			""
		};
		map[19] = new string[]
		{
			"&#x13;",
			""
		};
		map[20] = new string[]
		{
			"&DC3;",
			""
		};
		map[21] = new string[]
		{
			"&#20;",
			""
		};
		map[22] = new string[]
		{
			"&#x14;",
			""
		};
		map[23] = new string[]
		{
			"&DC4;",
			""
		};
		map[24] = new string[]
		{
			"&#21;",
			""
		};
		map[25] = new string[]
		{
			"&#x15;",
			""
		};
		map[26] = new string[]
		{
			"&NAK;",
			""
		};
		map[27] = new string[]
		{
			"&#22;",
			""
		};
		map[28] = new string[]
		{
			"&#x16;",
			""
		};
		map[29] = new string[]
		{
			"&SYN;",
			""
		};
		map[30] = new string[]
		{
			"&#23;",
			""
		};
		map[31] = new string[]
		{
			"&#x17;",
			""
		};
		map[32] = new string[]
		{
			"&ETB;",
			""
		};
		map[33] = new string[]
		{
			"&#24;",
			""
		};
		map[34] = new string[]
		{
			"&#x18;",
			""
		};
		map[35] = new string[]
		{
			"&CAN;",
			""
		};
		map[36] = new string[]
		{
			"&#25;",
			""
		};
		map[37] = new string[]
		{
			"&#x19;",
			""
		};
		map[38] = new string[]
		{
			"&EM;",
			""
		};
		map[39] = new string[]
		{
			"&#26;",
			""
		};
		map[40] = new string[]
		{
			"&#x1A;",
			""
		};
		map[41] = new string[]
		{
			"&amp;#x1A;",
			""
		};
		map[42] = new string[]
		{
			"&SUB;",
			""
		};
		map[43] = new string[]
		{
			"&#29;",
			""
		};
		map[44] = new string[]
		{
			"&#x1D;",
			""
		};
		map[45] = new string[]
		{
			"&GS;",
			""
		};
		map[46] = new string[]
		{
			"&#28;",
			""
		};
		map[47] = new string[]
		{
			"&#x1C;",
			""
		};
		map[48] = new string[]
		{
			"&FS;",
			""
		};
		map[49] = new string[]
		{
			"&#30;",
			""
		};
		map[50] = new string[]
		{
			"&#x1E;",
			""
		};
		map[51] = new string[]
		{
			"&RS;",
			""
		};
		map[52] = new string[]
		{
			"&#31;",
			""
		};
		map[53] = new string[]
		{
			"&#x1F;",
			""
		};
		map[54] = new string[]
		{
			"&US;",
			""
		};
		map[55] = new string[]
		{
			"&amp;#x1F;",
			""
		};
		map[56] = new string[]
		{
			"&amp;#31;",
			""
		};
		map[57] = new string[]
		{
			"&#160;",
			" "
		};
		map[58] = new string[]
		{
			"&#xA0;",
			" "
		};
		map[59] = new string[]
		{
			"&amp;#xA0;",
			" "
		};
		map[60] = new string[]
		{
			"&#32;",
			" "
		};
		map[61] = new string[]
		{
			"&#x20;",
			" "
		};
		map[62] = new string[]
		{
			"&Space;",
			" "
		};
		map[63] = new string[]
		{
			"&#8201;",
			" "
		};
		map[64] = new string[]
		{
			"&#x2009;",
			" "
		};
		map[65] = new string[]
		{
			"&thinsp;",
			" "
		};
		map[66] = new string[]
		{
			"&#8197;",
			" "
		};
		map[67] = new string[]
		{
			"&#x2005;",
			" "
		};
		map[68] = new string[]
		{
			"&#x2009",
			" "
		};
		map[69] = new string[]
		{
			"&emThinSP;",
			" "
		};
		map[70] = new string[]
		{
			"&#8192;",
			" "
		};
		map[71] = new string[]
		{
			"&#x2002;",
			" "
		};
		map[72] = new string[]
		{
			"&#8193;",
			" "
		};
		map[73] = new string[]
		{
			"&#x2003;",
			" "
		};
		map[74] = new string[]
		{
			"&#8412;",
			" "
		};
		map[75] = new string[]
		{
			"&#x2006;",
			" "
		};
		map[76] = new string[]
		{
			"&#8195;",
			" "
		};
		map[77] = new string[]
		{
			"&#x2001;",
			" "
		};
		map[78] = new string[]
		{
			"&#8196;",
			" "
		};
		map[79] = new string[]
		{
			"&#x2001;",
			" "
		};
		map[80] = new string[]
		{
			"&#8198;",
			" "
		};
		map[81] = new string[]
		{
			"&#x2004;",
			" "
		};
		map[82] = new string[]
		{
			"&#8199;",
			" "
		};
		map[83] = new string[]
		{
			"&#x2007;",
			" "
		};
		map[84] = new string[]
		{
			"&#8200;",
			" "
		};
		map[85] = new string[]
		{
			"&#x2008;",
			" "
		};
		map[86] = new string[]
		{
			"&#8287;",
			" "
		};
		map[87] = new string[]
		{
			"&#x205F;",
			" "
		};
		map[88] = new string[]
		{
			"&#12288;",
			" "
		};
		map[89] = new string[]
		{
			"&#x3000;",
			" "
		};
		map[90] = new string[]
		{
			"&ideographicSpace;",
			" "
		};
		map[91] = new string[]
		{
			"&#13;",
			"\r"
		};
		map[92] = new string[]
		{
			"&C_R;",
			"\r"
		};
		map[93] = new string[]
		{
			"&amp;#x0D;",
			"\r"
		};
		map[94] = new string[]
		{
			"&amp;#0D;",
			"\r"
		};
		map[95] = new string[]
		{
			"&amp;C_R;",
			"\r"
		};
		map[96] = new string[]
		{
			"&#xd;",
			"\r"
		};
		map[97] = new string[]
		{
			"&#x0D;",
			"\r"
		};
		map[98] = new string[]
		{
			"&#x000D;",
			"\r"
		};
		map[99] = new string[]
		{
			"&#10;",
			"\n"
		};
		map[100] = new string[]
		{
			"&#x0A;",
			"\n"
		};
		map[101] = new string[]
		{
			"&#xa;",
			"\n"
		};
		map[102] = new string[]
		{
			"&#0A;",
			"\n"
		};
		map[103] = new string[]
		{
			"&#x000A;",
			"\n"
		};
		map[104] = new string[]
		{
			"&lf;",
			"\n"
		};
		map[105] = new string[]
		{
			"&LF;",
			"\n"
		};
		map[106] = new string[]
		{
			"&#8629;",
			"\n"
		};
		map[107] = new string[]
		{
			"&newline;",
			"\n"
		};
		map[108] = new string[]
		{
			"&Newline;",
			"\n"
		};
		map[109] = new string[]
		{
			"&#8232;",
			"\n"
		};
		map[110] = new string[]
		{
			"&#x2028;",
			"\n"
		};
		map[111] = new string[]
		{
			"&amp;#x0A;",
			"\n"
		};
		map[112] = new string[]
		{
			"&amp;#0A;",
			"\n"
		};
		map[113] = new string[]
		{
			"&amp;LF;",
			"\n"
		};
		map[114] = new string[]
		{
			"&#32;",
			" "
		};
		map[115] = new string[]
		{
			"&#x0020;",
			" "
		};
		map[116] = new string[]
		{
			"&amp;#x0020;",
			" "
		};
		map[117] = new string[]
		{
			"&Punctuation;",
			" "
		};
		map[118] = new string[]
		{
			"&fflig;",
			"ff"
		};
		map[119] = new string[]
		{
			"&#64256;",
			"ff"
		};
		map[120] = new string[]
		{
			"&#xFB00",
			"ff"
		};
		map[121] = new string[]
		{
			"&filig;",
			"fi"
		};
		map[122] = new string[]
		{
			"&#64257;",
			"fi"
		};
		map[123] = new string[]
		{
			"&#xFB01",
			"fi"
		};
		map[124] = new string[]
		{
			"&fllig;",
			"fl"
		};
		map[125] = new string[]
		{
			"&#64258;",
			"fl"
		};
		map[126] = new string[]
		{
			"&#xFB02",
			"fl"
		};
		map[127] = new string[]
		{
			"&ffilig;",
			"ffi"
		};
		map[128] = new string[]
		{
			"&#64259;",
			"ffi"
		};
		map[129] = new string[]
		{
			"&#xFB03",
			"ffi"
		};
		map[130] = new string[]
		{
			"&ffllig;",
			"ffl"
		};
		map[131] = new string[]
		{
			"&#64260;",
			"ffl"
		};
		map[132] = new string[]
		{
			"&#xFB04",
			"ffl"
		};
		map[133] = new string[]
		{
			"&particularNataya;",
			"g"
		};
		map[134] = new string[]
		{
			"&#16152;",
			"g"
		};
		map[135] = new string[]
		{
			"&#x3F18;",
			"g"
		};
		map[136] = new string[]
		{
			"&#8211;",
			"-"
		};
		map[137] = new string[]
		{
			"&ndash;",
			"-"
		};
		map[138] = new string[]
		{
			"&#8212;",
			"-"
		};
		map[139] = new string[]
		{
			"&mdash;",
			"-"
		};
		map[140] = new string[]
		{
			"&#8202;",
			" "
		};
		map[141] = new string[]
		{
			"&hairsp;",
			" "
		};
		map[142] = new string[]
		{
			"&VeryThinSP;",
			" "
		};
		map[143] = new string[]
		{
			"&#9251;",
			"␣"
		};
		map[144] = new string[]
		{
			"&#x2423;",
			"␣"
		};
		map[145] = new string[]
		{
			"&blank;",
			"␣"
		};
		map[146] = new string[]
		{
			"&Verbar;",
			"‖"
		};
		map[147] = new string[]
		{
			"&#8214;",
			"‖"
		};
		map[148] = new string[]
		{
			"&#x2016;",
			"‖"
		};
		map[149] = new string[]
		{
			"&DownTeeArrow;",
			"↧"
		};
		map[150] = new string[]
		{
			"&#8615;",
			"↧"
		};
		map[151] = new string[]
		{
			"&#x21A7;",
			"↧"
		};
		map[152] = new string[]
		{
			"&LeftUpVector;",
			"↿"
		};
		map[153] = new string[]
		{
			"&#8639;",
			"↿"
		};
		map[154] = new string[]
		{
			"&#x21BF;",
			"↿"
		};
		map[155] = new string[]
		{
			"&UHar;",
			"↾"
		};
		map[156] = new string[]
		{
			"&#8638;",
			"↾"
		};
		map[157] = new string[]
		{
			"&#x21BE;",
			"↾"
		};
		map[158] = new string[]
		{
			"&upharpoonright;",
			"↾"
		};
		map[159] = new string[]
		{
			"&VDash;",
			"⊫"
		};
		map[160] = new string[]
		{
			"&#8875;",
			"⊫"
		};
		map[161] = new string[]
		{
			"&#x22AB;",
			"⊫"
		};
		map[162] = new string[]
		{
			"&XBox;",
			"☒"
		};
		map[163] = new string[]
		{
			"&#9746;",
			"☒"
		};
		map[164] = new string[]
		{
			"&#x2612;",
			"☒"
		};
		map[165] = new string[]
		{
			"&boxtimes;",
			"⊠"
		};
		map[166] = new string[]
		{
			"&#8864;",
			"⊠"
		};
		map[167] = new string[]
		{
			"&#x22A0;",
			"⊠"
		};
		map[168] = new string[]
		{
			"&circledast;",
			"⊛"
		};
		map[169] = new string[]
		{
			"&#8859;",
			"⊛"
		};
		map[170] = new string[]
		{
			"&#x229B;",
			"⊛"
		};
		map[171] = new string[]
		{
			"&circledcirc;",
			"⊚"
		};
		map[172] = new string[]
		{
			"&#8858;",
			"⊚"
		};
		map[173] = new string[]
		{
			"&#x229A;",
			"⊚"
		};
		map[174] = new string[]
		{
			"&circleddash;",
			"⊝"
		};
		map[175] = new string[]
		{
			"&#8861;",
			"⊝"
		};
		map[176] = new string[]
		{
			"&#x229D;",
			"⊝"
		};
		map[177] = new string[]
		{
			"&centerdot;",
			"·"
		};
		map[178] = new string[]
		{
			"&#183;",
			"·"
		};
		map[179] = new string[]
		{
			"&#x00B7;",
			"·"
		};
		map[180] = new string[]
		{
			"&middot;",
			"·"
		};
		map[181] = new string[]
		{
			"&cdots;",
			"⋯"
		};
		map[182] = new string[]
		{
			"&#8943;",
			"⋯"
		};
		map[183] = new string[]
		{
			"&#x22EF;",
			"⋯"
		};
		map[184] = new string[]
		{
			"&IEqual;",
			"⩵"
		};
		map[185] = new string[]
		{
			"&#10869;",
			"⩵"
		};
		map[186] = new string[]
		{
			"&#x2A75;",
			"⩵"
		};
		map[187] = new string[]
		{
			"&EqualTilde;",
			"≂"
		};
		map[188] = new string[]
		{
			"&#8770;",
			"≂"
		};
		map[189] = new string[]
		{
			"&#x2242;",
			"≂"
		};
		map[190] = new string[]
		{
			"&eqsim;",
			"≂"
		};
		map[191] = new string[]
		{
			"&ClockwiseContourIntegral;",
			"∲"
		};
		map[192] = new string[]
		{
			"&#8754;",
			"∲"
		};
		map[193] = new string[]
		{
			"&#x2232;",
			"∲"
		};
		map[194] = new string[]
		{
			"&NotElement;",
			"∉"
		};
		map[195] = new string[]
		{
			"&#8713;",
			"∉"
		};
		map[196] = new string[]
		{
			"&#x2209;",
			"∉"
		};
		map[197] = new string[]
		{
			"&notin;",
			"∉"
		};
		map[198] = new string[]
		{
			"&#x2249;",
			"≉"
		};
		map[199] = new string[]
		{
			"&#8777;",
			"≉"
		};
		map[200] = new string[]
		{
			"&NotTildeTilde;",
			"≉"
		};
		map[201] = new string[]
		{
			"&not;",
			"¬"
		};
		map[202] = new string[]
		{
			"&neg;",
			"¬"
		};
		map[203] = new string[]
		{
			"&NotElement;",
			"∉"
		};
		map[204] = new string[]
		{
			"&#8713;",
			"∉"
		};
		map[205] = new string[]
		{
			"&#x2209;",
			"∉"
		};
		map[206] = new string[]
		{
			"&notin;",
			"∉"
		};
		map[207] = new string[]
		{
			"&#8622;",
			"⇎"
		};
		map[208] = new string[]
		{
			"&#x21CE;",
			"⇎"
		};
		map[209] = new string[]
		{
			"&nlArr;",
			"⇎"
		};
		map[210] = new string[]
		{
			"&#8603;",
			"↛"
		};
		map[211] = new string[]
		{
			"&nleftarrow;",
			"↛"
		};
		map[212] = new string[]
		{
			"&#x219A;",
			"↛"
		};
		map[213] = new string[]
		{
			"&nharr;",
			"↮"
		};
		map[214] = new string[]
		{
			"&#x21AE;",
			"↮"
		};
		map[215] = new string[]
		{
			"&#8622;",
			"↮"
		};
		map[216] = new string[]
		{
			"&#8708;",
			"∄"
		};
		map[217] = new string[]
		{
			"&nexist;",
			"∄"
		};
		map[218] = new string[]
		{
			"&NotExists;",
			"∄"
		};
		map[219] = new string[]
		{
			"&#8796;",
			"≜"
		};
		map[220] = new string[]
		{
			"&#x225C;",
			"≜"
		};
		map[221] = new string[]
		{
			"&triangleq;",
			"≜"
		};
		map[222] = new string[]
		{
			"&#x224C;",
			"≌"
		};
		map[223] = new string[]
		{
			"&#8780;",
			"≌"
		};
		map[224] = new string[]
		{
			"&backcong;",
			"≌"
		};
		map[225] = new string[]
		{
			"&#x2A17;",
			"⨗"
		};
		map[226] = new string[]
		{
			"&#10775;",
			"⨗"
		};
		map[227] = new string[]
		{
			"&iiiint;",
			"⨗"
		};
		map[228] = new string[]
		{
			"&#10764;",
			"⨌"
		};
		map[229] = new string[]
		{
			"&#x2A0C;",
			"⨌"
		};
		map[230] = new string[]
		{
			"&qint;",
			"⨌"
		};
		map[231] = new string[]
		{
			"&#727;",
			"˗"
		};
		map[232] = new string[]
		{
			"&#x02D7;",
			"˗"
		};
		map[233] = new string[]
		{
			"&dot;",
			"˗"
		};
		map[234] = new string[]
		{
			"&#8770;",
			"≂"
		};
		map[235] = new string[]
		{
			"&#x2242;",
			"≂"
		};
		map[236] = new string[]
		{
			"&esim;",
			"≂"
		};
		map[237] = new string[]
		{
			"&#8943;",
			"⋯"
		};
		map[238] = new string[]
		{
			"&#x22EF;",
			"⋯"
		};
		map[239] = new string[]
		{
			"&ctdot;",
			"⋯"
		};
		map[240] = new string[]
		{
			"&#199;",
			"Ç"
		};
		map[241] = new string[]
		{
			"&#xC7;",
			"Ç"
		};
		map[242] = new string[]
		{
			"&Ccedil;",
			"Ç"
		};
		map[243] = new string[]
		{
			"&#231;",
			"ç"
		};
		map[244] = new string[]
		{
			"&#xE7;",
			"ç"
		};
		map[245] = new string[]
		{
			"&ccedil;",
			"ç"
		};
		map[246] = new string[]
		{
			"&#256;",
			"Ā"
		};
		map[247] = new string[]
		{
			"&#x100;",
			"Ā"
		};
		map[248] = new string[]
		{
			"&Amacr;",
			"Ā"
		};
		map[249] = new string[]
		{
			"&#257;",
			"ā"
		};
		map[250] = new string[]
		{
			"&#x101;",
			"ā"
		};
		map[251] = new string[]
		{
			"&amacr;",
			"ā"
		};
		EntityReplacements = map;
	}

	/// <summary>
	/// Returns null for null input and otherwise a string that is never null. The work happens in
	/// three passes over one StringBuilder: the character scan fills it, then the table
	/// replacements run, then numeric decoding. Because the table runs before the numeric decoder,
	/// a table entry wins for any code both cover, so "&amp;#160;" becomes a plain space rather
	/// than character 160.
	/// </summary>
	public static string ExtractText(string html, bool replaceEntities, bool decodeNumericEntities)
	{
		if (html == null)
		{
			return null;
		}
		// Whitespace-only input trims to empty and returns below, so the scan never runs with end
		// at -1.
		string text = html.Trim();
		if (text == string.Empty)
		{
			return string.Empty;
		}
		// Literal line breaks become spaces, so the output holds no raw CR or LF from the source.
		// Breaks can only come back later through entities.
		text = text.Replace('\r', ' ');
		text = text.Replace('\n', ' ');
		// Only the CDATA opening marker is removed; the characters after it stay and are scanned
		// like ordinary text.
		text = text.Replace("<![CDATA[", string.Empty);
		// Both searches take the first match and use current-culture, case-insensitive comparison.
		int bodyStart = text.IndexOf("<body", StringComparison.CurrentCultureIgnoreCase);
		int bodyEnd = text.IndexOf("</body>", StringComparison.CurrentCultureIgnoreCase);
		int start = 0;
		int end = text.Length - 1;
		// The scan starts on the "<" of the body tag itself, so that tag is consumed like any
		// other tag and adds one space.
		if (bodyStart >= 0)
		{
			start = bodyStart;
		}
		// end is inclusive and falls on the "<" of the closing body tag. That character only opens
		// a tag, so nothing from "</body>" onward reaches the output.
		if (bodyEnd >= 0)
		{
			end = bodyEnd;
		}
		// These flags are the scanner's state. The checks below run in a fixed priority: comment,
		// noscript, script, style, then plain tag. Each active state ends the iteration with
		// continue, so markup inside a comment or script block is discarded with it.
		bool inTag = false;
		bool inQuotes = false;
		bool inComment = false;
		bool inScript = false;
		bool inNoScript = false;
		bool inStyle = false;
		// Remembers which quote opened an attribute value, so the other kind of quote inside it,
		// as in title="it's", does not end the quoted section.
		char quoteChar = '"';
		// Sized to the trimmed input because the scan appends at most one character per input
		// character.
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(text.Length);
		for (int i = start; i <= end; i++)
		{
			if (!inComment)
			{
				// Checked before every other state, so something like "<!-- <script> -->" is
				// dropped as a comment and never switches on the script state.
				if (i + 3 < text.Length && text[i] == '<' && text[i + 1] == '!' && text[i + 2] == '-' && text[i + 3] == '-')
				{
					// Advancing by 3 lands on the second dash, and the loop increment moves past
					// it, so the whole "<!--" is consumed.
					i += 3;
					inComment = true;
					continue;
				}
			}
			else
			{
				// Every character inside a comment is discarded. On "-->" the index moves to the
				// '>', and the increment resumes scanning right after the comment.
				if (i + 2 < text.Length && text[i] == '-' && text[i + 1] == '-' && text[i + 2] == '>')
				{
					i += 2;
					inComment = false;
				}
				continue;
			}
			if (!inNoScript)
			{
				// The name must be followed by whitespace or '>', so "<noscriptx" is not treated
				// as this tag. The i + 9 bound keeps that lookahead inside the string.
				if (i + 9 < text.Length && text[i] == '<' && (text[i + 1] == 'n' || text[i + 1] == 'N') && (text[i + 2] == 'o' || text[i + 2] == 'O') && (text[i + 3] == 's' || text[i + 3] == 'S') && (text[i + 4] == 'c' || text[i + 4] == 'C') && (text[i + 5] == 'r' || text[i + 5] == 'R') && (text[i + 6] == 'i' || text[i + 6] == 'I') && (text[i + 7] == 'p' || text[i + 7] == 'P') && (text[i + 8] == 't' || text[i + 8] == 'T') && (char.IsWhiteSpace(text[i + 9]) || text[i + 9] == '>'))
				{
					// The index lands on the character after the name and the increment skips it.
					// Any attributes and the closing '>' that follow are then discarded as
					// noscript content.
					i += 9;
					inNoScript = true;
					continue;
				}
			}
			else
			{
				if (i + 10 < text.Length && text[i] == '<' && text[i + 1] == '/' && (text[i + 2] == 'n' || text[i + 2] == 'N') && (text[i + 3] == 'o' || text[i + 3] == 'O') && (text[i + 4] == 's' || text[i + 4] == 'S') && (text[i + 5] == 'c' || text[i + 5] == 'C') && (text[i + 6] == 'r' || text[i + 6] == 'R') && (text[i + 7] == 'i' || text[i + 7] == 'I') && (text[i + 8] == 'p' || text[i + 8] == 'P') && (text[i + 9] == 't' || text[i + 9] == 'T') && (char.IsWhiteSpace(text[i + 10]) || text[i + 10] == '>'))
				{
					// When whitespace follows the closing name, the index walks to the next '>',
					// so spaces or attributes in the closing tag are skipped too. This walk is
					// bounded by the string length, not by end, and the for condition stops the
					// scan once i passes end.
					if (text[i + 10] != '>')
					{
						i += 9;
						while (i < text.Length && text[i] != '>')
						{
							i++;
						}
					}
					else
					{
						i += 10;
					}
					inNoScript = false;
				}
				continue;
			}
			if (!inScript)
			{
				// Same test as for noscript; i + 7 is the position that must hold whitespace or
				// '>'.
				if (i + 7 < text.Length && text[i] == '<' && (text[i + 1] == 's' || text[i + 1] == 'S') && (text[i + 2] == 'c' || text[i + 2] == 'C') && (text[i + 3] == 'r' || text[i + 3] == 'R') && (text[i + 4] == 'i' || text[i + 4] == 'I') && (text[i + 5] == 'p' || text[i + 5] == 'P') && (text[i + 6] == 't' || text[i + 6] == 'T') && (char.IsWhiteSpace(text[i + 7]) || text[i + 7] == '>'))
				{
					// Stopping on the last letter of the name means the increment lands on the
					// whitespace or '>', which the script state then discards.
					i += 6;
					inScript = true;
					continue;
				}
			}
			else
			{
				if (i + 8 < text.Length && text[i] == '<' && text[i + 1] == '/' && (text[i + 2] == 's' || text[i + 2] == 'S') && (text[i + 3] == 'c' || text[i + 3] == 'C') && (text[i + 4] == 'r' || text[i + 4] == 'R') && (text[i + 5] == 'i' || text[i + 5] == 'I') && (text[i + 6] == 'p' || text[i + 6] == 'P') && (text[i + 7] == 't' || text[i + 7] == 'T') && (char.IsWhiteSpace(text[i + 8]) || text[i + 8] == '>'))
				{
					// Same closing logic as noscript, shifted by one because the tag name is
					// shorter.
					if (text[i + 8] != '>')
					{
						i += 7;
						while (i < text.Length && text[i] != '>')
						{
							i++;
						}
					}
					else
					{
						i += 8;
					}
					inScript = false;
				}
				continue;
			}
			if (!inStyle)
			{
				// Same opening test for style, with the whitespace or '>' expected at i + 6.
				if (i + 7 < text.Length && text[i] == '<' && (text[i + 1] == 's' || text[i + 1] == 'S') && (text[i + 2] == 't' || text[i + 2] == 'T') && (text[i + 3] == 'y' || text[i + 3] == 'Y') && (text[i + 4] == 'l' || text[i + 4] == 'L') && (text[i + 5] == 'e' || text[i + 5] == 'E') && (char.IsWhiteSpace(text[i + 6]) || text[i + 6] == '>'))
				{
					// Stops on the 'e' of the name, as the script case does, so the following
					// character falls into the style state.
					i += 5;
					inStyle = true;
					continue;
				}
			}
			else
			{
				if (i + 8 < text.Length && text[i] == '<' && text[i + 1] == '/' && (text[i + 2] == 's' || text[i + 2] == 'S') && (text[i + 3] == 't' || text[i + 3] == 'T') && (text[i + 4] == 'y' || text[i + 4] == 'Y') && (text[i + 5] == 'l' || text[i + 5] == 'L') && (text[i + 6] == 'e' || text[i + 6] == 'E') && (char.IsWhiteSpace(text[i + 7]) || text[i + 7] == '>'))
				{
					// Both branches move to i + 7. When that is '>', the increment steps past it;
					// otherwise the walk finds the next '>'.
					if (text[i + 7] != '>')
					{
						i += 7;
						while (i < text.Length && text[i] != '>')
						{
							i++;
						}
					}
					else
					{
						i += 7;
					}
					inStyle = false;
				}
				continue;
			}
			if (!inTag)
			{
				// Any other '<' starts a generic tag, and its name and attributes are dropped up
				// to the next '>' outside quotes.
				if (i < text.Length && text[i] == '<')
				{
					inTag = true;
					continue;
				}
			}
			else
			{
				if (!inQuotes)
				{
					// Quotes are tracked only inside a tag, so a '>' inside an attribute value, as
					// in alt="a>b", does not close the tag.
					if (text[i] == '"' || text[i] == '\'')
					{
						quoteChar = text[i];
						inQuotes = true;
					}
					else
					{
						if (text[i] == '>')
						{
							inTag = false;
							// Each closed tag emits one space so that words separated only by
							// markup stay apart. For "<p>a</p><p>b</p>" the scan yields " a  b ",
							// and the repeated spaces are not collapsed.
							stringBuilder.Append(' ');
						}
					}
				}
				else
				{
					if (text[i] == quoteChar)
					{
						inQuotes = false;
					}
				}
				continue;
			}
			// Only characters outside every state reach here; a '>' met outside a tag is kept as
			// text.
			stringBuilder.Append(text[i]);
		}
		if (replaceEntities)
		{
			// Each pair makes a full Replace pass over the whole builder in table order, so when
			// entries overlap, the earlier pair takes the text.
			foreach (string[] pair in EntityReplacements)
			{
				stringBuilder.Replace(pair[0], pair[1]);
			}
		}
		if (decodeNumericEntities)
		{
			// This only covers decimal forms "&#0;" through "&#511;" with no leading zeros; hex
			// forms and larger codes are left as they are unless the table above covers them. Each
			// code makes a full pass over the builder, so this step costs 512 passes.
			for (int code = 0; code < 512; code++)
			{
				// The cast maps the number straight to a UTF-16 code unit, for example "&#233;"
				// gives 'é'.
				stringBuilder.Replace("&#" + code + ";", ((char)code).ToString());
			}
		}
		// Spaces added at tag boundaries are returned as they are, because nothing is trimmed
		// after the scan.
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Works on plain text: every step is a string or regex rewrite over CR, tab and whitespace,
	/// and no markup is parsed. Null input is returned as null.
	/// </summary>
	public static string ConvertLineBreakTags(string input)
	{
		if (input == null)
		{
			return null;
		}
		string text = input;
		// From here on every break is a CR, so a CRLF pair becomes two CRs; "a\r\nb" turns into
		// "a\r\rb".
		text = text.Replace('\n', '\r');
		// Removes whitespace between two CRs, including any CRs inside it, because \s also matches
		// CR; "\r \r\t\r" collapses to "\r\r".
		text = System.Text.RegularExpressions.Regex.Replace(text, "\r\\s*\r", "\r\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		// Shrinks runs of three or more CRs to exactly two, so at most one empty line remains
		// between paragraphs; a run of two is rewritten unchanged.
		text = System.Text.RegularExpressions.Regex.Replace(text, "(\r{2,})", "\r\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		// Drops a tab before a line end together with any whitespace after it, so "a\t \r" becomes
		// "a\r". Because \s* also spans CRs, "\t\r\r" becomes a single "\r".
		text = System.Text.RegularExpressions.Regex.Replace(text, "\t(\\s*)?\r", "\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		// Two or more tabs straight after a CR shrink to one, keeping a single indent; "\r\t\t\tx"
		// gives "\r\tx".
		text = System.Text.RegularExpressions.Regex.Replace(text, "(\r)(\t){2,}", "\r\t", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		text = System.Text.RegularExpressions.Regex.Replace(text, "(\r\n){2,}", "\r\r", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		text = System.Text.RegularExpressions.Regex.Replace(text, "(\n\r){2,}", "\r\t", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		text = TextSanitizer.CollapseRepeats(text, '\r');
		return text;
	}
}

/*
 * Maps each byte value of the device's character set to a character code and a pixel width, for
 * three selectable charsets, and uses those widths to wrap and check owner text for a display of
 * 120 pixels per line and seven lines. Every lookup reads one static table that InitChar fills
 * from the constructor and the DeviceCharset setter, so the charset set last decides encoding,
 * decoding and measuring for all objects. In text-box form an entered break is a marker character
 * followed by Environment.NewLine, and a wrap break is Environment.NewLine alone; the device form
 * keeps only entered breaks, as "\n". WrapOwnerText measures lines through IsOwnerTextLineValid
 * and rebuilds all breaks, and ConvertToTextBoxString runs it on device text before trimming to
 * seven lines.
 */
using System;

namespace TaldaLia.Device
{
	internal class BeaconFont
	{
		/// <summary>
		/// Chooses which of the three tables InitChar writes into the shared table.
		/// </summary>
		internal enum CharsetEnum
		{
			CHARSET_PRILANO,
			CHARSET_ISO8859_2,
			CHARSET_ISO8859_5
		}

		/// <summary>
		/// Per-object record of the chosen charset, starting as CHARSET_PRILANO. The getter returns
		/// this field even if another object has since refilled the static table with a different
		/// charset.
		/// </summary>
		private CharsetEnum deviceCharset = BeaconFont.CharsetEnum.CHARSET_PRILANO;
		/// <summary>
		/// One entry per byte value 0 to 255, so any byte read from the device indexes the table
		/// directly, and each lookup loop scans this many entries.
		/// </summary>
		private const int NumberOfDeviceCharacters = 256;
		/// <summary>
		/// Equal to the 80 that IsOwnerNumberOfCharactersValid compares against. That limit counts
		/// characters, not pixels.
		/// </summary>
		private const int OwnerMaxNumberOfCharacters = 80;
		/// <summary>
		/// Equal to the 254 that IsServiceCommentNumberOfCharactersValid compares against.
		/// </summary>
		private const int ServiceCommentMaxNumberOfCharacters = 254;
		/// <summary>
		/// Equal to the 120 that IsOwnerTextLineValid compares the summed widths against.
		/// </summary>
		private const int OwnerMaxNumberOfPixelsPerLine = 120;
		/// <summary>
		/// Seven lines means six breaks, which is the most that IsNumberOfLinesValid accepts and
		/// that ConvertToTextBoxString keeps.
		/// </summary>
		private const int OwnerMaxNumberOfLines = 7;
		/// <summary>
		/// Marks a break the user entered, as opposed to one added by wrapping. In text-box form it
		/// is followed by Environment.NewLine, ConvertToDeviceString turns it into "\n", and
		/// WrapOwnerText starts a new line after it.
		/// </summary>
		private const string NewLineCharacterApplication = "�";
		/// <summary>
		/// The device's own break characters. ReplaceDeviceNewlines replaces both, and
		/// ConvertToTextBoxString turns each "\n" into the marker plus Environment.NewLine.
		/// </summary>
		private const string NewLineCharacterDevice = "\n";
		private const string CarriageReturnCharacterDevice = "\r";
		/// <summary>
		/// A line may be broken just after any of these characters, so the character itself stays
		/// at the end of the upper line.
		/// </summary>
		private const string WrappingCharacters = " -,;";
		/// <summary>
		/// Static and shared, so whichever InitChar call ran last decides the table for all
		/// objects. The index is the device byte, and each entry holds the application character
		/// code and its width in pixels.
		/// </summary>
		private static readonly BeaconFont.Character[] characters = new BeaconFont.Character[256];

		/// <summary>
		/// Setting this refills the shared table at once, even when the value is unchanged, so
		/// strings converted before and after a change can use different byte codes.
		/// </summary>
		public BeaconFont.CharsetEnum DeviceCharset
		{
			get
			{
				return this.deviceCharset;
			}
			set
			{
				// The field is stored before the table is refilled, and both steps run on every
				// assignment.
				this.deviceCharset = value;
				this.InitChar(value);
			}
		}

		/// <summary>
		/// Fills the table before any lookup can run. A fresh static array holds only null entries,
		/// and every lookup loop reads .UniCode from each entry, so it would throw without this
		/// call.
		/// </summary>
		public BeaconFont()
		{
			this.InitChar(this.deviceCharset);
		}

		/// <summary>
		/// Each of the three cases overwrites all 256 entries, so nothing from the previous charset
		/// stays behind. Entry k describes byte k on the device: its character code in application
		/// strings and its width in pixels. Control entries have width 0 in every table (0 to 31
		/// and 127, plus 128 to 159 in the two ISO tables), so they add nothing to a line's width
		/// while still counting as valid characters.
		/// </summary>
		private void InitChar(BeaconFont.CharsetEnum charset)
		{
			switch (charset)
			{
			// Many bytes here map to codes other than their own value, including codes above 255.
			// Bytes and character codes must therefore always be converted through the table,
			// never by a cast.
			case BeaconFont.CharsetEnum.CHARSET_PRILANO:
			{
				characters[0] = new BeaconFont.Character(0, 0);
				characters[1] = new BeaconFont.Character(1, 0);
				characters[2] = new BeaconFont.Character(2, 0);
				characters[3] = new BeaconFont.Character(3, 0);
				characters[4] = new BeaconFont.Character(4, 0);
				characters[5] = new BeaconFont.Character(5, 0);
				characters[6] = new BeaconFont.Character(6, 0);
				characters[7] = new BeaconFont.Character(7, 0);
				characters[8] = new BeaconFont.Character(8, 0);
				characters[9] = new BeaconFont.Character(9, 0);
				characters[10] = new BeaconFont.Character(10, 0);
				characters[11] = new BeaconFont.Character(11, 0);
				characters[12] = new BeaconFont.Character(12, 0);
				characters[13] = new BeaconFont.Character(13, 0);
				characters[14] = new BeaconFont.Character(14, 0);
				characters[15] = new BeaconFont.Character(15, 0);
				characters[16] = new BeaconFont.Character(16, 0);
				characters[17] = new BeaconFont.Character(17, 0);
				characters[18] = new BeaconFont.Character(18, 0);
				characters[19] = new BeaconFont.Character(19, 0);
				characters[20] = new BeaconFont.Character(20, 0);
				characters[21] = new BeaconFont.Character(21, 0);
				characters[22] = new BeaconFont.Character(22, 0);
				characters[23] = new BeaconFont.Character(23, 0);
				characters[24] = new BeaconFont.Character(24, 0);
				characters[25] = new BeaconFont.Character(25, 0);
				characters[26] = new BeaconFont.Character(26, 0);
				characters[27] = new BeaconFont.Character(27, 0);
				characters[28] = new BeaconFont.Character(28, 0);
				characters[29] = new BeaconFont.Character(29, 0);
				characters[30] = new BeaconFont.Character(30, 0);
				characters[31] = new BeaconFont.Character(31, 0);
				characters[32] = new BeaconFont.Character(32, 4);
				characters[33] = new BeaconFont.Character(33, 7);
				characters[34] = new BeaconFont.Character(8230, 12);
				characters[35] = new BeaconFont.Character(35, 14);
				characters[36] = new BeaconFont.Character(20013, 20);
				characters[37] = new BeaconFont.Character(37, 16);
				characters[38] = new BeaconFont.Character(27231, 20);
				characters[39] = new BeaconFont.Character(39, 3);
				characters[40] = new BeaconFont.Character(40, 7);
				characters[41] = new BeaconFont.Character(41, 7);
				characters[42] = new BeaconFont.Character(42, 9);
				characters[43] = new BeaconFont.Character(43, 9);
				characters[44] = new BeaconFont.Character(44, 4);
				characters[45] = new BeaconFont.Character(45, 8);
				characters[46] = new BeaconFont.Character(46, 4);
				characters[47] = new BeaconFont.Character(47, 10);
				characters[48] = new BeaconFont.Character(48, 11);
				characters[49] = new BeaconFont.Character(49, 6);
				characters[50] = new BeaconFont.Character(50, 10);
				characters[51] = new BeaconFont.Character(51, 10);
				characters[52] = new BeaconFont.Character(52, 10);
				characters[53] = new BeaconFont.Character(53, 10);
				characters[54] = new BeaconFont.Character(54, 11);
				characters[55] = new BeaconFont.Character(55, 10);
				characters[56] = new BeaconFont.Character(56, 11);
				characters[57] = new BeaconFont.Character(57, 11);
				characters[58] = new BeaconFont.Character(58, 4);
				characters[59] = new BeaconFont.Character(30064, 20);
				characters[60] = new BeaconFont.Character(24120, 20);
				characters[61] = new BeaconFont.Character(38651, 20);
				characters[62] = new BeaconFont.Character(27744, 20);
				characters[63] = new BeaconFont.Character(63, 9);
				characters[64] = new BeaconFont.Character(64, 15);
				characters[65] = new BeaconFont.Character(65, 11);
				characters[66] = new BeaconFont.Character(66, 11);
				characters[67] = new BeaconFont.Character(67, 11);
				characters[68] = new BeaconFont.Character(68, 12);
				characters[69] = new BeaconFont.Character(69, 11);
				characters[70] = new BeaconFont.Character(70, 10);
				characters[71] = new BeaconFont.Character(71, 11);
				characters[72] = new BeaconFont.Character(72, 12);
				characters[73] = new BeaconFont.Character(73, 5);
				characters[74] = new BeaconFont.Character(74, 11);
				characters[75] = new BeaconFont.Character(75, 11);
				characters[76] = new BeaconFont.Character(76, 10);
				characters[77] = new BeaconFont.Character(77, 14);
				characters[78] = new BeaconFont.Character(78, 12);
				characters[79] = new BeaconFont.Character(79, 11);
				characters[80] = new BeaconFont.Character(80, 11);
				characters[81] = new BeaconFont.Character(81, 11);
				characters[82] = new BeaconFont.Character(82, 11);
				characters[83] = new BeaconFont.Character(83, 10);
				characters[84] = new BeaconFont.Character(84, 11);
				characters[85] = new BeaconFont.Character(85, 12);
				characters[86] = new BeaconFont.Character(86, 11);
				characters[87] = new BeaconFont.Character(87, 16);
				characters[88] = new BeaconFont.Character(88, 11);
				characters[89] = new BeaconFont.Character(89, 11);
				characters[90] = new BeaconFont.Character(90, 10);
				characters[91] = new BeaconFont.Character(20999, 20);
				characters[92] = new BeaconFont.Character(92, 7);
				characters[93] = new BeaconFont.Character(26367, 20);
				characters[94] = new BeaconFont.Character(20195, 20);
				characters[95] = new BeaconFont.Character(95, 6);
				characters[96] = new BeaconFont.Character(32066, 20);
				characters[97] = new BeaconFont.Character(97, 11);
				characters[98] = new BeaconFont.Character(98, 10);
				characters[99] = new BeaconFont.Character(99, 9);
				characters[100] = new BeaconFont.Character(100, 10);
				characters[101] = new BeaconFont.Character(101, 10);
				characters[102] = new BeaconFont.Character(102, 7);
				characters[103] = new BeaconFont.Character(103, 9);
				characters[104] = new BeaconFont.Character(104, 10);
				characters[105] = new BeaconFont.Character(105, 5);
				characters[106] = new BeaconFont.Character(106, 5);
				characters[107] = new BeaconFont.Character(107, 10);
				characters[108] = new BeaconFont.Character(108, 5);
				characters[109] = new BeaconFont.Character(109, 16);
				characters[110] = new BeaconFont.Character(110, 10);
				characters[111] = new BeaconFont.Character(111, 10);
				characters[112] = new BeaconFont.Character(112, 10);
				characters[113] = new BeaconFont.Character(113, 10);
				characters[114] = new BeaconFont.Character(114, 8);
				characters[115] = new BeaconFont.Character(115, 10);
				characters[116] = new BeaconFont.Character(116, 7);
				characters[117] = new BeaconFont.Character(117, 10);
				characters[118] = new BeaconFont.Character(118, 10);
				characters[119] = new BeaconFont.Character(119, 14);
				characters[120] = new BeaconFont.Character(120, 9);
				characters[121] = new BeaconFont.Character(121, 10);
				characters[122] = new BeaconFont.Character(122, 9);
				characters[123] = new BeaconFont.Character(20102, 20);
				characters[124] = new BeaconFont.Character(24133, 20);
				characters[125] = new BeaconFont.Character(28168, 20);
				characters[126] = new BeaconFont.Character(38899, 20);
				characters[127] = new BeaconFont.Character(127, 0);
				characters[128] = new BeaconFont.Character(34920, 20);
				characters[129] = new BeaconFont.Character(65377, 4);
				characters[130] = new BeaconFont.Character(21205, 20);
				characters[131] = new BeaconFont.Character(20877, 20);
				characters[132] = new BeaconFont.Character(65380, 12);
				characters[133] = new BeaconFont.Character(33258, 20);
				characters[134] = new BeaconFont.Character(65382, 18);
				characters[135] = new BeaconFont.Character(36215, 20);
				characters[136] = new BeaconFont.Character(26356, 20);
				characters[137] = new BeaconFont.Character(26032, 20);
				characters[138] = new BeaconFont.Character(27531, 20);
				characters[139] = new BeaconFont.Character(37327, 20);
				characters[140] = new BeaconFont.Character(65388, 18);
				characters[141] = new BeaconFont.Character(65389, 18);
				characters[142] = new BeaconFont.Character(65390, 18);
				characters[143] = new BeaconFont.Character(65391, 20);
				characters[144] = new BeaconFont.Character(20302, 20);
				characters[145] = new BeaconFont.Character(65393, 20);
				characters[146] = new BeaconFont.Character(65394, 20);
				characters[147] = new BeaconFont.Character(65395, 18);
				characters[148] = new BeaconFont.Character(65396, 19);
				characters[149] = new BeaconFont.Character(65397, 20);
				characters[150] = new BeaconFont.Character(65398, 20);
				characters[151] = new BeaconFont.Character(65399, 21);
				characters[152] = new BeaconFont.Character(65400, 18);
				characters[153] = new BeaconFont.Character(65401, 19);
				characters[154] = new BeaconFont.Character(65402, 19);
				characters[155] = new BeaconFont.Character(65403, 19);
				characters[156] = new BeaconFont.Character(65404, 20);
				characters[157] = new BeaconFont.Character(65405, 18);
				characters[158] = new BeaconFont.Character(65406, 19);
				characters[159] = new BeaconFont.Character(65407, 18);
				characters[160] = new BeaconFont.Character(160, 4);
				characters[161] = new BeaconFont.Character(161, 7);
				characters[162] = new BeaconFont.Character(65410, 19);
				characters[163] = new BeaconFont.Character(65411, 20);
				characters[164] = new BeaconFont.Character(65412, 16);
				characters[165] = new BeaconFont.Character(65413, 20);
				characters[166] = new BeaconFont.Character(65414, 20);
				characters[167] = new BeaconFont.Character(65415, 20);
				characters[168] = new BeaconFont.Character(65416, 20);
				characters[169] = new BeaconFont.Character(65417, 20);
				characters[170] = new BeaconFont.Character(65418, 20);
				characters[171] = new BeaconFont.Character(65419, 18);
				characters[172] = new BeaconFont.Character(31034, 20);
				characters[173] = new BeaconFont.Character(22120, 20);
				characters[174] = new BeaconFont.Character(65422, 20);
				characters[175] = new BeaconFont.Character(65423, 19);
				characters[176] = new BeaconFont.Character(65424, 16);
				characters[177] = new BeaconFont.Character(65425, 20);
				characters[178] = new BeaconFont.Character(65426, 18);
				characters[179] = new BeaconFont.Character(65427, 18);
				characters[180] = new BeaconFont.Character(65428, 18);
				characters[181] = new BeaconFont.Character(65429, 20);
				characters[182] = new BeaconFont.Character(65430, 18);
				characters[183] = new BeaconFont.Character(65431, 18);
				characters[184] = new BeaconFont.Character(65432, 16);
				characters[185] = new BeaconFont.Character(65433, 21);
				characters[186] = new BeaconFont.Character(65434, 16);
				characters[187] = new BeaconFont.Character(65435, 18);
				characters[188] = new BeaconFont.Character(338, 17);
				characters[189] = new BeaconFont.Character(339, 16);
				characters[190] = new BeaconFont.Character(28040, 20);
				characters[191] = new BeaconFont.Character(191, 9);
				characters[192] = new BeaconFont.Character(192, 11);
				characters[193] = new BeaconFont.Character(193, 11);
				characters[194] = new BeaconFont.Character(194, 11);
				characters[195] = new BeaconFont.Character(195, 11);
				characters[196] = new BeaconFont.Character(196, 11);
				characters[197] = new BeaconFont.Character(197, 11);
				characters[198] = new BeaconFont.Character(198, 16);
				characters[199] = new BeaconFont.Character(199, 11);
				characters[200] = new BeaconFont.Character(200, 11);
				characters[201] = new BeaconFont.Character(201, 11);
				characters[202] = new BeaconFont.Character(202, 11);
				characters[203] = new BeaconFont.Character(203, 11);
				characters[204] = new BeaconFont.Character(204, 5);
				characters[205] = new BeaconFont.Character(205, 5);
				characters[206] = new BeaconFont.Character(206, 7);
				characters[207] = new BeaconFont.Character(207, 7);
				characters[208] = new BeaconFont.Character(65408, 18);
				characters[209] = new BeaconFont.Character(209, 11);
				characters[210] = new BeaconFont.Character(210, 12);
				characters[211] = new BeaconFont.Character(211, 12);
				characters[212] = new BeaconFont.Character(212, 12);
				characters[213] = new BeaconFont.Character(213, 12);
				characters[214] = new BeaconFont.Character(214, 12);
				characters[215] = new BeaconFont.Character(65409, 19);
				characters[216] = new BeaconFont.Character(216, 11);
				characters[217] = new BeaconFont.Character(217, 13);
				characters[218] = new BeaconFont.Character(218, 13);
				characters[219] = new BeaconFont.Character(219, 13);
				characters[220] = new BeaconFont.Character(220, 13);
				characters[221] = new BeaconFont.Character(65420, 18);
				characters[222] = new BeaconFont.Character(65421, 19);
				characters[223] = new BeaconFont.Character(223, 12);
				characters[224] = new BeaconFont.Character(224, 11);
				characters[225] = new BeaconFont.Character(225, 11);
				characters[226] = new BeaconFont.Character(226, 11);
				characters[227] = new BeaconFont.Character(227, 11);
				characters[228] = new BeaconFont.Character(228, 11);
				characters[229] = new BeaconFont.Character(229, 11);
				characters[230] = new BeaconFont.Character(230, 14);
				characters[231] = new BeaconFont.Character(231, 10);
				characters[232] = new BeaconFont.Character(232, 10);
				characters[233] = new BeaconFont.Character(233, 10);
				characters[234] = new BeaconFont.Character(234, 10);
				characters[235] = new BeaconFont.Character(235, 10);
				characters[236] = new BeaconFont.Character(236, 7);
				characters[237] = new BeaconFont.Character(237, 7);
				characters[238] = new BeaconFont.Character(238, 7);
				characters[239] = new BeaconFont.Character(239, 7);
				characters[240] = new BeaconFont.Character(65436, 19);
				characters[241] = new BeaconFont.Character(241, 10);
				characters[242] = new BeaconFont.Character(242, 10);
				characters[243] = new BeaconFont.Character(243, 10);
				characters[244] = new BeaconFont.Character(244, 10);
				characters[245] = new BeaconFont.Character(245, 10);
				characters[246] = new BeaconFont.Character(246, 10);
				characters[247] = new BeaconFont.Character(65437, 19);
				characters[248] = new BeaconFont.Character(248, 10);
				characters[249] = new BeaconFont.Character(249, 10);
				characters[250] = new BeaconFont.Character(250, 10);
				characters[251] = new BeaconFont.Character(251, 10);
				characters[252] = new BeaconFont.Character(252, 10);
				characters[253] = new BeaconFont.Character(65438, 10);
				characters[254] = new BeaconFont.Character(65439, 6);
				characters[255] = new BeaconFont.Character(21435, 20);
				break;
			}
			// Codes 32 to 44 sit one byte off here: byte 33 holds code 32 and byte 44 holds code
			// 33. ConvertStringToByteArray therefore gives byte 33 for a ' ' under this charset
			// and byte 32 under the other two, and code 34 has no entry at all.
			case BeaconFont.CharsetEnum.CHARSET_ISO8859_2:
			{
				characters[0] = new BeaconFont.Character(0, 0);
				characters[1] = new BeaconFont.Character(1, 0);
				characters[2] = new BeaconFont.Character(2, 0);
				characters[3] = new BeaconFont.Character(3, 0);
				characters[4] = new BeaconFont.Character(4, 0);
				characters[5] = new BeaconFont.Character(5, 0);
				characters[6] = new BeaconFont.Character(6, 0);
				characters[7] = new BeaconFont.Character(7, 0);
				characters[8] = new BeaconFont.Character(8, 0);
				characters[9] = new BeaconFont.Character(9, 0);
				characters[10] = new BeaconFont.Character(10, 0);
				characters[11] = new BeaconFont.Character(11, 0);
				characters[12] = new BeaconFont.Character(12, 0);
				characters[13] = new BeaconFont.Character(13, 0);
				characters[14] = new BeaconFont.Character(14, 0);
				characters[15] = new BeaconFont.Character(15, 0);
				characters[16] = new BeaconFont.Character(16, 0);
				characters[17] = new BeaconFont.Character(17, 0);
				characters[18] = new BeaconFont.Character(18, 0);
				characters[19] = new BeaconFont.Character(19, 0);
				characters[20] = new BeaconFont.Character(20, 0);
				characters[21] = new BeaconFont.Character(21, 0);
				characters[22] = new BeaconFont.Character(22, 0);
				characters[23] = new BeaconFont.Character(23, 0);
				characters[24] = new BeaconFont.Character(24, 0);
				characters[25] = new BeaconFont.Character(25, 0);
				characters[26] = new BeaconFont.Character(26, 0);
				characters[27] = new BeaconFont.Character(27, 0);
				characters[28] = new BeaconFont.Character(28, 0);
				characters[29] = new BeaconFont.Character(29, 0);
				characters[30] = new BeaconFont.Character(30, 0);
				characters[31] = new BeaconFont.Character(31, 0);
				characters[32] = new BeaconFont.Character(8230, 12);
				characters[33] = new BeaconFont.Character(32, 4);
				characters[34] = new BeaconFont.Character(35, 14);
				characters[35] = new BeaconFont.Character(36, 11);
				characters[36] = new BeaconFont.Character(37, 16);
				characters[37] = new BeaconFont.Character(38, 13);
				characters[38] = new BeaconFont.Character(39, 3);
				characters[39] = new BeaconFont.Character(40, 7);
				characters[40] = new BeaconFont.Character(41, 7);
				characters[41] = new BeaconFont.Character(42, 9);
				characters[42] = new BeaconFont.Character(43, 9);
				characters[43] = new BeaconFont.Character(44, 4);
				characters[44] = new BeaconFont.Character(33, 7);
				characters[45] = new BeaconFont.Character(45, 8);
				characters[46] = new BeaconFont.Character(46, 4);
				characters[47] = new BeaconFont.Character(47, 10);
				characters[48] = new BeaconFont.Character(48, 11);
				characters[49] = new BeaconFont.Character(49, 6);
				characters[50] = new BeaconFont.Character(50, 10);
				characters[51] = new BeaconFont.Character(51, 10);
				characters[52] = new BeaconFont.Character(52, 10);
				characters[53] = new BeaconFont.Character(53, 10);
				characters[54] = new BeaconFont.Character(54, 11);
				characters[55] = new BeaconFont.Character(55, 10);
				characters[56] = new BeaconFont.Character(56, 11);
				characters[57] = new BeaconFont.Character(57, 11);
				characters[58] = new BeaconFont.Character(58, 4);
				characters[59] = new BeaconFont.Character(59, 4);
				characters[60] = new BeaconFont.Character(60, 8);
				characters[61] = new BeaconFont.Character(61, 9);
				characters[62] = new BeaconFont.Character(62, 8);
				characters[63] = new BeaconFont.Character(63, 9);
				characters[64] = new BeaconFont.Character(64, 15);
				characters[65] = new BeaconFont.Character(65, 11);
				characters[66] = new BeaconFont.Character(66, 11);
				characters[67] = new BeaconFont.Character(67, 11);
				characters[68] = new BeaconFont.Character(68, 12);
				characters[69] = new BeaconFont.Character(69, 11);
				characters[70] = new BeaconFont.Character(70, 10);
				characters[71] = new BeaconFont.Character(71, 11);
				characters[72] = new BeaconFont.Character(72, 12);
				characters[73] = new BeaconFont.Character(73, 5);
				characters[74] = new BeaconFont.Character(74, 11);
				characters[75] = new BeaconFont.Character(75, 11);
				characters[76] = new BeaconFont.Character(76, 10);
				characters[77] = new BeaconFont.Character(77, 14);
				characters[78] = new BeaconFont.Character(78, 12);
				characters[79] = new BeaconFont.Character(79, 11);
				characters[80] = new BeaconFont.Character(80, 11);
				characters[81] = new BeaconFont.Character(81, 11);
				characters[82] = new BeaconFont.Character(82, 11);
				characters[83] = new BeaconFont.Character(83, 10);
				characters[84] = new BeaconFont.Character(84, 11);
				characters[85] = new BeaconFont.Character(85, 12);
				characters[86] = new BeaconFont.Character(86, 11);
				characters[87] = new BeaconFont.Character(87, 16);
				characters[88] = new BeaconFont.Character(88, 11);
				characters[89] = new BeaconFont.Character(89, 11);
				characters[90] = new BeaconFont.Character(90, 10);
				characters[91] = new BeaconFont.Character(91, 7);
				characters[92] = new BeaconFont.Character(92, 7);
				characters[93] = new BeaconFont.Character(93, 7);
				characters[94] = new BeaconFont.Character(94, 6);
				characters[95] = new BeaconFont.Character(95, 6);
				characters[96] = new BeaconFont.Character(96, 4);
				characters[97] = new BeaconFont.Character(97, 11);
				characters[98] = new BeaconFont.Character(98, 10);
				characters[99] = new BeaconFont.Character(99, 9);
				characters[100] = new BeaconFont.Character(100, 10);
				characters[101] = new BeaconFont.Character(101, 10);
				characters[102] = new BeaconFont.Character(102, 7);
				characters[103] = new BeaconFont.Character(103, 9);
				characters[104] = new BeaconFont.Character(104, 10);
				characters[105] = new BeaconFont.Character(105, 5);
				characters[106] = new BeaconFont.Character(106, 5);
				characters[107] = new BeaconFont.Character(107, 10);
				characters[108] = new BeaconFont.Character(108, 5);
				characters[109] = new BeaconFont.Character(109, 16);
				characters[110] = new BeaconFont.Character(110, 10);
				characters[111] = new BeaconFont.Character(111, 10);
				characters[112] = new BeaconFont.Character(112, 10);
				characters[113] = new BeaconFont.Character(113, 10);
				characters[114] = new BeaconFont.Character(114, 8);
				characters[115] = new BeaconFont.Character(115, 10);
				characters[116] = new BeaconFont.Character(116, 7);
				characters[117] = new BeaconFont.Character(117, 10);
				characters[118] = new BeaconFont.Character(118, 10);
				characters[119] = new BeaconFont.Character(119, 14);
				characters[120] = new BeaconFont.Character(120, 9);
				characters[121] = new BeaconFont.Character(121, 10);
				characters[122] = new BeaconFont.Character(122, 9);
				characters[123] = new BeaconFont.Character(123, 7);
				characters[124] = new BeaconFont.Character(124, 5);
				characters[125] = new BeaconFont.Character(125, 7);
				characters[126] = new BeaconFont.Character(126, 8);
				characters[127] = new BeaconFont.Character(127, 0);
				characters[128] = new BeaconFont.Character(128, 0);
				characters[129] = new BeaconFont.Character(129, 0);
				characters[130] = new BeaconFont.Character(130, 0);
				characters[131] = new BeaconFont.Character(131, 0);
				characters[132] = new BeaconFont.Character(132, 0);
				characters[133] = new BeaconFont.Character(133, 0);
				characters[134] = new BeaconFont.Character(134, 0);
				characters[135] = new BeaconFont.Character(135, 0);
				characters[136] = new BeaconFont.Character(136, 0);
				characters[137] = new BeaconFont.Character(137, 0);
				characters[138] = new BeaconFont.Character(138, 0);
				characters[139] = new BeaconFont.Character(139, 0);
				characters[140] = new BeaconFont.Character(140, 0);
				characters[141] = new BeaconFont.Character(141, 0);
				characters[142] = new BeaconFont.Character(142, 0);
				characters[143] = new BeaconFont.Character(143, 0);
				characters[144] = new BeaconFont.Character(144, 0);
				characters[145] = new BeaconFont.Character(145, 0);
				characters[146] = new BeaconFont.Character(146, 0);
				characters[147] = new BeaconFont.Character(147, 0);
				characters[148] = new BeaconFont.Character(148, 0);
				characters[149] = new BeaconFont.Character(149, 0);
				characters[150] = new BeaconFont.Character(150, 0);
				characters[151] = new BeaconFont.Character(151, 0);
				characters[152] = new BeaconFont.Character(152, 0);
				characters[153] = new BeaconFont.Character(153, 0);
				characters[154] = new BeaconFont.Character(154, 0);
				characters[155] = new BeaconFont.Character(155, 0);
				characters[156] = new BeaconFont.Character(156, 0);
				characters[157] = new BeaconFont.Character(157, 0);
				characters[158] = new BeaconFont.Character(158, 0);
				characters[159] = new BeaconFont.Character(159, 0);
				characters[160] = new BeaconFont.Character(160, 4);
				characters[161] = new BeaconFont.Character(260, 11);
				characters[162] = new BeaconFont.Character(728, 5);
				characters[163] = new BeaconFont.Character(321, 10);
				characters[164] = new BeaconFont.Character(8364, 12);
				characters[165] = new BeaconFont.Character(317, 10);
				characters[166] = new BeaconFont.Character(346, 10);
				characters[167] = new BeaconFont.Character(167, 10);
				characters[168] = new BeaconFont.Character(168, 5);
				characters[169] = new BeaconFont.Character(352, 10);
				characters[170] = new BeaconFont.Character(350, 10);
				characters[171] = new BeaconFont.Character(356, 11);
				characters[172] = new BeaconFont.Character(377, 10);
				characters[173] = new BeaconFont.Character(174, 14);
				characters[174] = new BeaconFont.Character(381, 10);
				characters[175] = new BeaconFont.Character(379, 10);
				characters[176] = new BeaconFont.Character(176, 8);
				characters[177] = new BeaconFont.Character(261, 11);
				characters[178] = new BeaconFont.Character(731, 3);
				characters[179] = new BeaconFont.Character(322, 7);
				characters[180] = new BeaconFont.Character(180, 4);
				characters[181] = new BeaconFont.Character(318, 10);
				characters[182] = new BeaconFont.Character(347, 10);
				characters[183] = new BeaconFont.Character(711, 6);
				characters[184] = new BeaconFont.Character(184, 4);
				characters[185] = new BeaconFont.Character(353, 10);
				characters[186] = new BeaconFont.Character(351, 10);
				characters[187] = new BeaconFont.Character(357, 7);
				characters[188] = new BeaconFont.Character(378, 9);
				characters[189] = new BeaconFont.Character(733, 6);
				characters[190] = new BeaconFont.Character(382, 9);
				characters[191] = new BeaconFont.Character(380, 9);
				characters[192] = new BeaconFont.Character(340, 11);
				characters[193] = new BeaconFont.Character(193, 11);
				characters[194] = new BeaconFont.Character(194, 11);
				characters[195] = new BeaconFont.Character(258, 11);
				characters[196] = new BeaconFont.Character(196, 11);
				characters[197] = new BeaconFont.Character(313, 10);
				characters[198] = new BeaconFont.Character(262, 11);
				characters[199] = new BeaconFont.Character(199, 11);
				characters[200] = new BeaconFont.Character(268, 11);
				characters[201] = new BeaconFont.Character(201, 11);
				characters[202] = new BeaconFont.Character(280, 11);
				characters[203] = new BeaconFont.Character(203, 11);
				characters[204] = new BeaconFont.Character(282, 11);
				characters[205] = new BeaconFont.Character(205, 5);
				characters[206] = new BeaconFont.Character(206, 7);
				characters[207] = new BeaconFont.Character(270, 12);
				characters[208] = new BeaconFont.Character(272, 12);
				characters[209] = new BeaconFont.Character(323, 12);
				characters[210] = new BeaconFont.Character(327, 12);
				characters[211] = new BeaconFont.Character(211, 12);
				characters[212] = new BeaconFont.Character(212, 12);
				characters[213] = new BeaconFont.Character(336, 11);
				characters[214] = new BeaconFont.Character(214, 12);
				characters[215] = new BeaconFont.Character(215, 8);
				characters[216] = new BeaconFont.Character(344, 11);
				characters[217] = new BeaconFont.Character(366, 12);
				characters[218] = new BeaconFont.Character(218, 13);
				characters[219] = new BeaconFont.Character(368, 12);
				characters[220] = new BeaconFont.Character(220, 13);
				characters[221] = new BeaconFont.Character(221, 11);
				characters[222] = new BeaconFont.Character(354, 11);
				characters[223] = new BeaconFont.Character(223, 12);
				characters[224] = new BeaconFont.Character(341, 8);
				characters[225] = new BeaconFont.Character(225, 11);
				characters[226] = new BeaconFont.Character(226, 11);
				characters[227] = new BeaconFont.Character(259, 11);
				characters[228] = new BeaconFont.Character(228, 11);
				characters[229] = new BeaconFont.Character(314, 5);
				characters[230] = new BeaconFont.Character(263, 9);
				characters[231] = new BeaconFont.Character(231, 10);
				characters[232] = new BeaconFont.Character(269, 9);
				characters[233] = new BeaconFont.Character(233, 10);
				characters[234] = new BeaconFont.Character(281, 10);
				characters[235] = new BeaconFont.Character(235, 10);
				characters[236] = new BeaconFont.Character(283, 10);
				characters[237] = new BeaconFont.Character(237, 7);
				characters[238] = new BeaconFont.Character(238, 7);
				characters[239] = new BeaconFont.Character(271, 10);
				characters[240] = new BeaconFont.Character(273, 10);
				characters[241] = new BeaconFont.Character(324, 10);
				characters[242] = new BeaconFont.Character(328, 10);
				characters[243] = new BeaconFont.Character(243, 10);
				characters[244] = new BeaconFont.Character(244, 10);
				characters[245] = new BeaconFont.Character(337, 10);
				characters[246] = new BeaconFont.Character(246, 10);
				characters[247] = new BeaconFont.Character(247, 9);
				characters[248] = new BeaconFont.Character(345, 8);
				characters[249] = new BeaconFont.Character(367, 10);
				characters[250] = new BeaconFont.Character(250, 10);
				characters[251] = new BeaconFont.Character(369, 10);
				characters[252] = new BeaconFont.Character(252, 10);
				characters[253] = new BeaconFont.Character(253, 10);
				characters[254] = new BeaconFont.Character(355, 7);
				characters[255] = new BeaconFont.Character(729, 4);
				break;
			}
			// Outside the control ranges, byte 240 is the only entry here with width 0, and it
			// maps to its own value.
			case BeaconFont.CharsetEnum.CHARSET_ISO8859_5:
			{
				characters[0] = new BeaconFont.Character(0, 0);
				characters[1] = new BeaconFont.Character(1, 0);
				characters[2] = new BeaconFont.Character(2, 0);
				characters[3] = new BeaconFont.Character(3, 0);
				characters[4] = new BeaconFont.Character(4, 0);
				characters[5] = new BeaconFont.Character(5, 0);
				characters[6] = new BeaconFont.Character(6, 0);
				characters[7] = new BeaconFont.Character(7, 0);
				characters[8] = new BeaconFont.Character(8, 0);
				characters[9] = new BeaconFont.Character(9, 0);
				characters[10] = new BeaconFont.Character(10, 0);
				characters[11] = new BeaconFont.Character(11, 0);
				characters[12] = new BeaconFont.Character(12, 0);
				characters[13] = new BeaconFont.Character(13, 0);
				characters[14] = new BeaconFont.Character(14, 0);
				characters[15] = new BeaconFont.Character(15, 0);
				characters[16] = new BeaconFont.Character(16, 0);
				characters[17] = new BeaconFont.Character(17, 0);
				characters[18] = new BeaconFont.Character(18, 0);
				characters[19] = new BeaconFont.Character(19, 0);
				characters[20] = new BeaconFont.Character(20, 0);
				characters[21] = new BeaconFont.Character(21, 0);
				characters[22] = new BeaconFont.Character(22, 0);
				characters[23] = new BeaconFont.Character(23, 0);
				characters[24] = new BeaconFont.Character(24, 0);
				characters[25] = new BeaconFont.Character(25, 0);
				characters[26] = new BeaconFont.Character(26, 0);
				characters[27] = new BeaconFont.Character(27, 0);
				characters[28] = new BeaconFont.Character(28, 0);
				characters[29] = new BeaconFont.Character(29, 0);
				characters[30] = new BeaconFont.Character(30, 0);
				characters[31] = new BeaconFont.Character(31, 0);
				characters[32] = new BeaconFont.Character(32, 4);
				characters[33] = new BeaconFont.Character(33, 7);
				characters[34] = new BeaconFont.Character(8230, 12);
				characters[35] = new BeaconFont.Character(35, 14);
				characters[36] = new BeaconFont.Character(36, 11);
				characters[37] = new BeaconFont.Character(37, 16);
				characters[38] = new BeaconFont.Character(38, 13);
				characters[39] = new BeaconFont.Character(39, 3);
				characters[40] = new BeaconFont.Character(40, 7);
				characters[41] = new BeaconFont.Character(41, 7);
				characters[42] = new BeaconFont.Character(42, 9);
				characters[43] = new BeaconFont.Character(43, 9);
				characters[44] = new BeaconFont.Character(44, 4);
				characters[45] = new BeaconFont.Character(45, 8);
				characters[46] = new BeaconFont.Character(46, 4);
				characters[47] = new BeaconFont.Character(47, 10);
				characters[48] = new BeaconFont.Character(48, 11);
				characters[49] = new BeaconFont.Character(49, 6);
				characters[50] = new BeaconFont.Character(50, 10);
				characters[51] = new BeaconFont.Character(51, 10);
				characters[52] = new BeaconFont.Character(52, 10);
				characters[53] = new BeaconFont.Character(53, 10);
				characters[54] = new BeaconFont.Character(54, 11);
				characters[55] = new BeaconFont.Character(55, 10);
				characters[56] = new BeaconFont.Character(56, 11);
				characters[57] = new BeaconFont.Character(57, 11);
				characters[58] = new BeaconFont.Character(58, 4);
				characters[59] = new BeaconFont.Character(59, 4);
				characters[60] = new BeaconFont.Character(60, 8);
				characters[61] = new BeaconFont.Character(61, 9);
				characters[62] = new BeaconFont.Character(62, 8);
				characters[63] = new BeaconFont.Character(63, 9);
				characters[64] = new BeaconFont.Character(64, 15);
				characters[65] = new BeaconFont.Character(65, 11);
				characters[66] = new BeaconFont.Character(66, 11);
				characters[67] = new BeaconFont.Character(67, 11);
				characters[68] = new BeaconFont.Character(68, 12);
				characters[69] = new BeaconFont.Character(69, 11);
				characters[70] = new BeaconFont.Character(70, 10);
				characters[71] = new BeaconFont.Character(71, 11);
				characters[72] = new BeaconFont.Character(72, 12);
				characters[73] = new BeaconFont.Character(73, 5);
				characters[74] = new BeaconFont.Character(74, 11);
				characters[75] = new BeaconFont.Character(75, 11);
				characters[76] = new BeaconFont.Character(76, 10);
				characters[77] = new BeaconFont.Character(77, 14);
				characters[78] = new BeaconFont.Character(78, 12);
				characters[79] = new BeaconFont.Character(79, 11);
				characters[80] = new BeaconFont.Character(80, 11);
				characters[81] = new BeaconFont.Character(81, 11);
				characters[82] = new BeaconFont.Character(82, 11);
				characters[83] = new BeaconFont.Character(83, 10);
				characters[84] = new BeaconFont.Character(84, 11);
				characters[85] = new BeaconFont.Character(85, 12);
				characters[86] = new BeaconFont.Character(86, 11);
				characters[87] = new BeaconFont.Character(87, 16);
				characters[88] = new BeaconFont.Character(88, 11);
				characters[89] = new BeaconFont.Character(89, 11);
				characters[90] = new BeaconFont.Character(90, 10);
				characters[91] = new BeaconFont.Character(91, 7);
				characters[92] = new BeaconFont.Character(92, 7);
				characters[93] = new BeaconFont.Character(93, 7);
				characters[94] = new BeaconFont.Character(94, 6);
				characters[95] = new BeaconFont.Character(95, 6);
				characters[96] = new BeaconFont.Character(96, 4);
				characters[97] = new BeaconFont.Character(97, 11);
				characters[98] = new BeaconFont.Character(98, 10);
				characters[99] = new BeaconFont.Character(99, 9);
				characters[100] = new BeaconFont.Character(100, 10);
				characters[101] = new BeaconFont.Character(101, 10);
				characters[102] = new BeaconFont.Character(102, 7);
				characters[103] = new BeaconFont.Character(103, 9);
				characters[104] = new BeaconFont.Character(104, 10);
				characters[105] = new BeaconFont.Character(105, 5);
				characters[106] = new BeaconFont.Character(106, 5);
				characters[107] = new BeaconFont.Character(107, 10);
				characters[108] = new BeaconFont.Character(108, 5);
				characters[109] = new BeaconFont.Character(109, 16);
				characters[110] = new BeaconFont.Character(110, 10);
				characters[111] = new BeaconFont.Character(111, 10);
				characters[112] = new BeaconFont.Character(112, 10);
				characters[113] = new BeaconFont.Character(113, 10);
				characters[114] = new BeaconFont.Character(114, 8);
				characters[115] = new BeaconFont.Character(115, 10);
				characters[116] = new BeaconFont.Character(116, 7);
				characters[117] = new BeaconFont.Character(117, 10);
				characters[118] = new BeaconFont.Character(118, 10);
				characters[119] = new BeaconFont.Character(119, 14);
				characters[120] = new BeaconFont.Character(120, 9);
				characters[121] = new BeaconFont.Character(121, 10);
				characters[122] = new BeaconFont.Character(122, 9);
				characters[123] = new BeaconFont.Character(123, 7);
				characters[124] = new BeaconFont.Character(124, 5);
				characters[125] = new BeaconFont.Character(125, 7);
				characters[126] = new BeaconFont.Character(126, 8);
				characters[127] = new BeaconFont.Character(127, 0);
				characters[128] = new BeaconFont.Character(128, 0);
				characters[129] = new BeaconFont.Character(129, 0);
				characters[130] = new BeaconFont.Character(130, 0);
				characters[131] = new BeaconFont.Character(131, 0);
				characters[132] = new BeaconFont.Character(132, 0);
				characters[133] = new BeaconFont.Character(133, 0);
				characters[134] = new BeaconFont.Character(134, 0);
				characters[135] = new BeaconFont.Character(135, 0);
				characters[136] = new BeaconFont.Character(136, 0);
				characters[137] = new BeaconFont.Character(137, 0);
				characters[138] = new BeaconFont.Character(138, 0);
				characters[139] = new BeaconFont.Character(139, 0);
				characters[140] = new BeaconFont.Character(140, 0);
				characters[141] = new BeaconFont.Character(141, 0);
				characters[142] = new BeaconFont.Character(142, 0);
				characters[143] = new BeaconFont.Character(143, 0);
				characters[144] = new BeaconFont.Character(144, 0);
				characters[145] = new BeaconFont.Character(145, 0);
				characters[146] = new BeaconFont.Character(146, 0);
				characters[147] = new BeaconFont.Character(147, 0);
				characters[148] = new BeaconFont.Character(148, 0);
				characters[149] = new BeaconFont.Character(149, 0);
				characters[150] = new BeaconFont.Character(150, 0);
				characters[151] = new BeaconFont.Character(151, 0);
				characters[152] = new BeaconFont.Character(152, 0);
				characters[153] = new BeaconFont.Character(153, 0);
				characters[154] = new BeaconFont.Character(154, 0);
				characters[155] = new BeaconFont.Character(155, 0);
				characters[156] = new BeaconFont.Character(156, 0);
				characters[157] = new BeaconFont.Character(157, 0);
				characters[158] = new BeaconFont.Character(158, 0);
				characters[159] = new BeaconFont.Character(159, 0);
				characters[160] = new BeaconFont.Character(160, 4);
				characters[161] = new BeaconFont.Character(1025, 10);
				characters[162] = new BeaconFont.Character(1026, 13);
				characters[163] = new BeaconFont.Character(1027, 10);
				characters[164] = new BeaconFont.Character(1028, 12);
				characters[165] = new BeaconFont.Character(1029, 11);
				characters[166] = new BeaconFont.Character(1030, 5);
				characters[167] = new BeaconFont.Character(1031, 5);
				characters[168] = new BeaconFont.Character(1032, 11);
				characters[169] = new BeaconFont.Character(1033, 18);
				characters[170] = new BeaconFont.Character(1034, 18);
				characters[171] = new BeaconFont.Character(1035, 13);
				characters[172] = new BeaconFont.Character(1036, 11);
				characters[173] = new BeaconFont.Character(174, 14);
				characters[174] = new BeaconFont.Character(1038, 11);
				characters[175] = new BeaconFont.Character(1039, 12);
				characters[176] = new BeaconFont.Character(1040, 12);
				characters[177] = new BeaconFont.Character(1041, 11);
				characters[178] = new BeaconFont.Character(1042, 11);
				characters[179] = new BeaconFont.Character(1043, 10);
				characters[180] = new BeaconFont.Character(1044, 13);
				characters[181] = new BeaconFont.Character(1045, 11);
				characters[182] = new BeaconFont.Character(1046, 18);
				characters[183] = new BeaconFont.Character(1047, 11);
				characters[184] = new BeaconFont.Character(1048, 12);
				characters[185] = new BeaconFont.Character(1049, 12);
				characters[186] = new BeaconFont.Character(1050, 11);
				characters[187] = new BeaconFont.Character(1051, 12);
				characters[188] = new BeaconFont.Character(1052, 14);
				characters[189] = new BeaconFont.Character(1053, 12);
				characters[190] = new BeaconFont.Character(1054, 11);
				characters[191] = new BeaconFont.Character(1055, 12);
				characters[192] = new BeaconFont.Character(1056, 11);
				characters[193] = new BeaconFont.Character(1057, 11);
				characters[194] = new BeaconFont.Character(1058, 11);
				characters[195] = new BeaconFont.Character(1059, 11);
				characters[196] = new BeaconFont.Character(1060, 14);
				characters[197] = new BeaconFont.Character(1061, 11);
				characters[198] = new BeaconFont.Character(1062, 13);
				characters[199] = new BeaconFont.Character(1063, 12);
				characters[200] = new BeaconFont.Character(1064, 17);
				characters[201] = new BeaconFont.Character(1065, 18);
				characters[202] = new BeaconFont.Character(1066, 13);
				characters[203] = new BeaconFont.Character(1067, 15);
				characters[204] = new BeaconFont.Character(1068, 11);
				characters[205] = new BeaconFont.Character(1069, 11);
				characters[206] = new BeaconFont.Character(1070, 16);
				characters[207] = new BeaconFont.Character(1071, 10);
				characters[208] = new BeaconFont.Character(1072, 11);
				characters[209] = new BeaconFont.Character(1073, 10);
				characters[210] = new BeaconFont.Character(1074, 10);
				characters[211] = new BeaconFont.Character(1075, 7);
				characters[212] = new BeaconFont.Character(1076, 11);
				characters[213] = new BeaconFont.Character(1077, 10);
				characters[214] = new BeaconFont.Character(1078, 15);
				characters[215] = new BeaconFont.Character(1079, 9);
				characters[216] = new BeaconFont.Character(1080, 10);
				characters[217] = new BeaconFont.Character(1081, 10);
				characters[218] = new BeaconFont.Character(1082, 10);
				characters[219] = new BeaconFont.Character(1083, 10);
				characters[220] = new BeaconFont.Character(1084, 13);
				characters[221] = new BeaconFont.Character(1085, 10);
				characters[222] = new BeaconFont.Character(1086, 10);
				characters[223] = new BeaconFont.Character(1087, 10);
				characters[224] = new BeaconFont.Character(1088, 10);
				characters[225] = new BeaconFont.Character(1089, 9);
				characters[226] = new BeaconFont.Character(1090, 9);
				characters[227] = new BeaconFont.Character(1091, 10);
				characters[228] = new BeaconFont.Character(1092, 13);
				characters[229] = new BeaconFont.Character(1093, 9);
				characters[230] = new BeaconFont.Character(1094, 11);
				characters[231] = new BeaconFont.Character(1095, 10);
				characters[232] = new BeaconFont.Character(1096, 14);
				characters[233] = new BeaconFont.Character(1097, 16);
				characters[234] = new BeaconFont.Character(1098, 11);
				characters[235] = new BeaconFont.Character(1099, 15);
				characters[236] = new BeaconFont.Character(1100, 10);
				characters[237] = new BeaconFont.Character(1101, 9);
				characters[238] = new BeaconFont.Character(1102, 14);
				characters[239] = new BeaconFont.Character(1103, 10);
				characters[240] = new BeaconFont.Character(240, 0);
				characters[241] = new BeaconFont.Character(1105, 10);
				characters[242] = new BeaconFont.Character(1106, 10);
				characters[243] = new BeaconFont.Character(1107, 7);
				characters[244] = new BeaconFont.Character(1108, 9);
				characters[245] = new BeaconFont.Character(1109, 10);
				characters[246] = new BeaconFont.Character(1110, 5);
				characters[247] = new BeaconFont.Character(1111, 5);
				characters[248] = new BeaconFont.Character(1112, 5);
				characters[249] = new BeaconFont.Character(1113, 15);
				characters[250] = new BeaconFont.Character(1114, 15);
				characters[251] = new BeaconFont.Character(1115, 10);
				characters[252] = new BeaconFont.Character(1116, 10);
				characters[253] = new BeaconFont.Character(167, 10);
				characters[254] = new BeaconFont.Character(1118, 10);
				characters[255] = new BeaconFont.Character(1119, 10);
				break;
			}
			// An enum value outside the three named ones, such as one made by a cast, leaves the
			// table exactly as it was.
			default:
				break;
			}
		}

		/// <summary>
		/// Adds the widths of the table entries whose code equals each character and accepts a
		/// total of at most 120 pixels. A character with no entry adds nothing. The whole string is
		/// measured as one line, and "\r" or "\n" in it add 0 because control entries have width 0.
		/// Example with any of the three tables: "Hello" is 12 + 10 + 5 + 5 + 10 = 42 pixels and
		/// fits. An empty string totals 0 and always fits.
		/// </summary>
		private bool IsOwnerTextLineValid(string input)
		{
			int width = 0;
			for (int i = 0; i < input.Length; i++)
			{
				char c = input[i];
				// The scan does not stop at a match, so a code stored at several indexes adds
				// every one of their widths.
				for (int j = 0; j < NumberOfDeviceCharacters; j++)
				{
					if (c == characters[j].UniCode)
					{
						width += characters[j].Width;
					}
				}
			}
			return width <= 120;
		}

		/// <summary>
		/// Counts the positions where newLine starts in input by testing every index. Matches may
		/// overlap, and an empty newLine matches at every index, giving input.Length. Example:
		/// "a\r\nb\r\n" with "\r\n" gives 2.
		/// </summary>
		private int GetNumberOfNewlines(string input, string newLine)
		{
			int count = 0;
			for (int i = 0; i < input.Length; i++)
			{
				// Near the end, Substring throws ArgumentOutOfRangeException when fewer than
				// newLine.Length characters remain. The empty catch makes those positions count as
				// misses.
				try
				{
					if (input.Substring(i, newLine.Length) == newLine)
					{
						count++;
					}
				}
				catch
				{
				}
			}
			return count;
		}

		/// <summary>
		/// True when any table entry carries this code, returning at the first match. The control
		/// codes 0 to 31 and 127 are in every table, so a code such as 10 counts as valid. The
		/// result follows the charset filled last.
		/// </summary>
		public bool IsCharacterValid(ushort character)
		{
			for (int i = 0; i < NumberOfDeviceCharacters; i++)
			{
				if (character == characters[i].UniCode)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes every Environment.NewLine before counting, so wrap breaks and entered breaks are
		/// free while each marker character still counts as one. Example: 80 letters split over
		/// three lines give 80 and pass. The count is in UTF-16 characters, not pixels or device
		/// bytes.
		/// </summary>
		public bool IsOwnerNumberOfCharactersValid(string text)
		{
			return text.Replace(Environment.NewLine, "").Length <= 80;
		}

		/// <summary>
		/// Same rule as the owner count, with a limit of 254 characters.
		/// </summary>
		public bool IsServiceCommentNumberOfCharactersValid(string text)
		{
			return text.Replace(Environment.NewLine, "").Length <= 254;
		}

		/// <summary>
		/// Rebuilds the line breaks of owner text from scratch. All "\r" and "\n" are removed, then
		/// the flat text is walked one character at a time. A break is written wherever the current
		/// line would pass 120 pixels, and just after a marker character reached while the line
		/// still fits. On an overflow it prefers breaking after the last wrapping character, and
		/// otherwise breaks before the character that overflowed. cursorOffset is set to 2 when a
		/// newly written break falls at or before the caret and is otherwise left as passed, so the
		/// caller must reset it first.
		/// </summary>
		public string WrapOwnerText(string inputString, int cursorPosition, ref int cursorOffset)
		{
			// breaksWritten counts the breaks written to the output. The caret position is in output
			// coordinates, so 2 * breaksWritten is added to flatText indexes to step over those breaks.
			int breaksWritten = 0;
			string output = "";
			// Stripping both break characters drops every break already in the input, so only
			// marker characters carry entered breaks through to the rebuilt text.
			string flatText = inputString.Replace("\r", "");
			flatText = flatText.Replace("\n", "");
			// Number of breaks already in the input, assuming each one is a "\r\n" pair. For the
			// caret, a break only counts as new once breaksWritten passes this count.
			int breaksInInput = (inputString.Length - flatText.Length) / 2;
			// lineStart is the index in flatText where the current line starts.
			int lineStart = 0;
			// breakPoint is the index just after the last wrapping character seen, or the line start if
			// there is none.
			int breakPoint = 0;
			// i is the exclusive end of the candidate line flatText[lineStart..i). With the default table,
			// ten "m" (16 pixels each) give "mmmmmmm", a break, then "mmm". Seven make 112 pixels
			// and the eighth would make 128.
			for (int i = 1; i <= flatText.Length; i++)
			{
				// breakPoint is set only here. It keeps pointing after the last wrapping character
				// seen until a break resets it to the new line start.
				if (" -,;".IndexOf(flatText.Substring(i - 1, 1)) != -1)
				{
					breakPoint = i;
				}
				// An overflow here means the newest character, at i - 1, pushes the line past 120
				// pixels. The three branches below decide where the line ends.
				if (!this.IsOwnerTextLineValid(flatText.Substring(lineStart, i - lineStart)))
				{
					// The word after the break point runs up to the next wrapping character at or
					// after breakPoint. If there is none, IndexOfAny gives -1 and wordEnd falls back to
					// breakPoint, so the word tested below is empty and fits.
					int wordEnd = flatText.IndexOfAny(" -,;".ToCharArray(), breakPoint);
					if (wordEnd < breakPoint)
					{
						wordEnd = breakPoint;
					}
					// Word wrap: the line ends after the last wrapping character, provided
					// something precedes it on the line and the next word fits on a line by
					// itself. Example with the default table: "aaaaaa bbbbbb" overflows on the
					// sixth "b" (66 + 4 + 60 = 130), so "aaaaaa " is written, a break follows, and
					// "bbbbbb" goes to the next line.
					if (breakPoint > lineStart && this.IsOwnerTextLineValid(flatText.Substring(breakPoint, wordEnd - breakPoint)))
					{
						output += flatText.Substring(lineStart, breakPoint - lineStart);
						output += Environment.NewLine;
						// Unlike the other two branches this test uses >=, so a caret anywhere at
						// or past the break point in output coordinates is moved, not only one
						// exactly at the break.
						if (cursorPosition >= breakPoint + 2 * breaksWritten && breaksWritten + 1 > breaksInInput)
						{
							cursorOffset = 2;
						}
						breaksWritten++;
						// The characters from breakPoint to i - 1 carry over to the new line
						// without being measured again in this pass. The next pass measures them
						// together with the next character.
						lineStart = breakPoint;
					}
					else if (i < flatText.Length - 1 && flatText.Substring(i - 1, 1) == "�")
					{
						// Reached only when the overflowing character is a marker and at least two
						// characters follow it. The line is written with the marker included, and
						// a break follows it.
						output += flatText.Substring(lineStart, i - lineStart);
						if (i <= flatText.Length - 1)
						{
							output += Environment.NewLine;
							breaksWritten++;
						}
						// The extra i++ makes the next pass take in two new characters at once.
						// The character at the old i opens the next line, and only the character
						// after it is checked as a wrapping character.
						i++;
						lineStart = i - 1;
						breakPoint = lineStart;
					}
					else
					{
						// Hard break, used when there is no usable break point: everything but the
						// newest character is written, and that character opens the next line.
						// Example: thirteen "b" at 10 pixels each overflow on the thirteenth,
						// giving twelve "b", a break, then one "b".
						output += flatText.Substring(lineStart, i - lineStart - 1);
						if (i <= flatText.Length)
						{
							output += Environment.NewLine;
							// Moved only when the caret sits exactly at output position i + 2 *
							// breaksWritten, just after the character being pushed to the next
							// line.
							if (cursorPosition == i + 2 * breaksWritten)
							{
								cursorOffset = 2;
							}
							breaksWritten++;
						}
						// lineStart = i - 1 keeps the newest character on the new line. breakPoint
						// is reset so that an earlier wrapping character is not reused.
						lineStart = i - 1;
						breakPoint = lineStart;
					}
				}
				else if (flatText.Substring(i - 1, 1) == "�")
				{
					// A marker that fits ends the line: the line is written with the marker
					// included, then a break, and the next line starts just after the marker. The
					// caret moves only when it sits exactly after the marker.
					output += flatText.Substring(lineStart, i - lineStart);
					output += Environment.NewLine;
					if (cursorPosition == i + 2 * breaksWritten)
					{
						cursorOffset = 2;
					}
					breaksWritten++;
					lineStart = i;
					breakPoint = lineStart;
				}
			}
			// The loop can leave a last line wider than 120 pixels, for example when a wrap on the
			// final pass only moved lineStart. The tail is therefore shortened from the right
			// until it fits. Because an empty string always fits, j stops at 0 at the latest.
			int j = flatText.Length - lineStart;
			bool overflowed = false;
			while (!this.IsOwnerTextLineValid(flatText.Substring(lineStart, j)))
			{
				overflowed = true;
				j--;
			}
			output += flatText.Substring(lineStart, j);
			// The part cut off goes on one more line. It is neither measured nor counted in
			// breaksWritten.
			if (overflowed)
			{
				output = output + Environment.NewLine + flatText.Substring(lineStart + j);
			}
			// With seven or more breaks written, a break at the very end, which would only open an
			// empty line, is dropped. The 2 is the length of a "\r\n" pair, and seven breaks give
			// at least 14 characters, so the Substring index cannot fall below 0.
			if (breaksWritten > 6 && output.Substring(output.Length - 2) == Environment.NewLine)
			{
				output = output.Substring(0, output.Length - 2);
			}
			return output;
		}

		/// <summary>
		/// Counts marker characters and Environment.NewLine breaks separately and applies the same
		/// limit to each: at most six breaks, so seven lines. When newAdded says a break is being
		/// added, six already present is too many. Example: text with six Environment.NewLine
		/// breaks passes with newAdded false and fails with newAdded true.
		/// </summary>
		public bool IsNumberOfLinesValid(string input, bool newAdded)
		{
			if (this.GetNumberOfNewlines(input, "�") >= 6 && newAdded)
			{
				return false;
			}
			if (this.GetNumberOfNewlines(input, Environment.NewLine) >= 6 && newAdded)
			{
				return false;
			}
			if (this.GetNumberOfNewlines(input, "�") > 6)
			{
				return false;
			}
			return this.GetNumberOfNewlines(input, Environment.NewLine) <= 6;
		}

		/// <summary>
		/// Replaces the two characters starting at position with one marker, so a "\r\n" pair at
		/// that position becomes an entered break. Example: "ab\r\ncd" with position 2 gives "ab",
		/// the marker, then "cd". If position + 2 passes the end of input, Substring throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public string InsertNewline(string input, int position)
		{
			return input.Substring(0, position) + "�" + input.Substring(position + 2);
		}

		/// <summary>
		/// Drops every Environment.NewLine first, so wrap breaks and the breaks after markers
		/// vanish, and then turns each marker into "\n". The order matters: where
		/// Environment.NewLine is "\n", running the marker step first would let the second step
		/// delete the new device breaks. Example: "ab", marker, "\r\n", "cd" becomes "ab\ncd".
		/// </summary>
		public string ConvertToDeviceString(string input)
		{
			return input.Replace(Environment.NewLine, "").Replace("�", "\n");
		}

		/// <summary>
		/// Rewraps device text for display with the caret at 0. The offset value is not read
		/// afterwards. WrapOwnerText removes the Environment.NewLine that follows each marker and
		/// writes its own break after every marker. Lines past the seventh are then cut off: text
		/// with eight breaks loses its last two lines.
		/// </summary>
		public string ConvertToTextBoxString(string input)
		{
			int cursorOffset = 0;
			// Each device "\n" becomes a marker plus Environment.NewLine, the text-box form of an
			// entered break. A lone "\r" is removed during the rewrap.
			input = this.WrapOwnerText(input.Replace("\n", "�" + Environment.NewLine), 0, ref cursorOffset);
			while (this.GetNumberOfNewlines(input, Environment.NewLine) > 6)
			{
				// LastIndexOf finds the last break, and keeping only the text before it drops the
				// last line together with that break.
				input = input.Substring(0, input.LastIndexOf(Environment.NewLine));
			}
			return input;
		}

		/// <summary>
		/// Replaces "\n" and then "\r" separately, so a "\r\n" pair becomes two copies of replace.
		/// Example: "a\r\nb" with "|" gives "a||b". If replace itself contains "\r", the second
		/// call rewrites that too.
		/// </summary>
		public string ReplaceDeviceNewlines(string input, string replace)
		{
			return input.Replace("\n", replace).Replace("\r", replace);
		}

		/// <summary>
		/// Replaces only the marker. Any Environment.NewLine that follows it stays in place.
		/// </summary>
		public string ReplaceApplicationNewlines(string input, string replace)
		{
			return input.Replace("�", replace);
		}

		/// <summary>
		/// Reads a zero-terminated buffer: reading stops at the first 0 byte or at the end of the
		/// array. Every other byte indexes the 256-entry table directly, so no byte is out of
		/// range, and entries with width 0 still produce a character. Example with the default
		/// table: {72, 105, 0, 65} gives "Hi", and the 65 after the terminator is ignored.
		/// </summary>
		public string ConvertByteArrayToString(byte[] input)
		{
			string text = "";
			for (int i = 0; i < input.Length; i++)
			{
				if (input[i] == 0)
				{
					break;
				}
				ushort uniCode = BeaconFont.characters[input[i]].UniCode;
				text += Convert.ToChar(uniCode).ToString();
			}
			return text;
		}

		/// <summary>
		/// Fills a buffer of exactly length bytes, putting character j's table index in byte j. A
		/// character with no entry leaves a 0 byte, which ConvertByteArrayToString reads as the
		/// end. Unused bytes after the text stay 0 and act as the terminator, while a text of
		/// exactly length characters gets none. A matched character at index length or beyond
		/// throws IndexOutOfRangeException, so input.Length must not exceed length. Example with
		/// the default table: "Hi" and length 4 give {72, 105, 0, 0}.
		/// </summary>
		public byte[] ConvertStringToByteArray(string input, int length)
		{
			byte[] array = new byte[length];
			for (int i = 0; i < length; i++)
			{
				array[i] = 0;
			}
			for (int j = 0; j < input.Length; j++)
			{
				char c = input[j];
				for (int k = 0; k < NumberOfDeviceCharacters; k++)
				{
					// The scan does not stop at a match, so if a code sits at several indexes, the
					// highest index is stored.
					if (c == characters[k].UniCode)
					{
						array[j] = (byte)k;
					}
				}
			}
			return array;
		}

		/// <summary>
		/// One table entry: the character code used in application strings and its display width in
		/// pixels. Width 0 entries add nothing to a line's measured width.
		/// </summary>
		private class Character
		{
			private ushort uniCode;

			private int width;

			public ushort UniCode
			{
				get
				{
					return this.uniCode;
				}
				set
				{
					this.uniCode = value;
				}
			}

			public int Width
			{
				get
				{
					return this.width;
				}
				set
				{
					this.width = value;
				}
			}

			public Character(ushort uniCode, int width)
			{
				this.UniCode = uniCode;
				this.Width = width;
			}
		}

		/// <summary>
		/// Null until Instance first runs. Objects made with new are separate from it but read and
		/// refill the same static table.
		/// </summary>
		private static BeaconFont uniqueInstance = null;

		/// <summary>
		/// The first call creates the instance, and later calls return the same one. Creating it
		/// resets the shared table to CHARSET_PRILANO, replacing a table chosen earlier through
		/// another instance.
		/// </summary>
		public static BeaconFont Instance()
		{
			if (BeaconFont.uniqueInstance == null)
			{
				BeaconFont.uniqueInstance = new BeaconFont();
			}
			return BeaconFont.uniqueInstance;
		}
	}
}

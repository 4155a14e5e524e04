/*
 * Names the 7-bit ASCII code points 0 to 127 as static byte properties, so byte-level code such as
 * the Base64 and quoted-printable transforms can build tables and compare bytes by name instead of
 * by number. The struct holds no instance data, and every member is a static getter that returns a
 * fixed value. The first group gives each code a short control name, a symbol name or a letter
 * name. The second group repeats the control codes under longer names by reading the short ones,
 * so each value is written only once.
 */
namespace Garvalia
{
	/// <summary>
	/// Ascii コードで扱う文字を扱うストラクチャです。
	/// </summary>
    public struct Ascii
	{
        #region Ascii

		/// <summary>
		/// These are properties, not constants, so they cannot appear in switch case labels,
		/// attribute arguments or optional parameter defaults. Each read is a getter call that
		/// returns a byte literal. Values 0 through 31 are the control codes, for example HT 9, LF
		/// 10 and CR 13.
		/// </summary>
		public static byte NUL               { get { return 0; } }
		public static byte SOH               { get { return 1; } }
		public static byte STX               { get { return 2; } }
		public static byte ETX               { get { return 3; } }
		public static byte EOT               { get { return 4; } }
		public static byte ENQ               { get { return 5; } }
		public static byte ACK               { get { return 6; } }
		public static byte BEL               { get { return 7; } }
		public static byte BS                { get { return 8; } }
		public static byte HT                { get { return 9; } }
		/// <summary>
		/// LF and CR are the pair the quoted-printable decoder looks for after an escape byte, and
		/// the pair the Base64 decoder hands to Strip before reading groups.
		/// </summary>
		public static byte LF                { get { return 10; } }
		public static byte VT                { get { return 11; } }
		public static byte FF                { get { return 12; } }
		public static byte CR                { get { return 13; } }
		public static byte SO                { get { return 14; } }
		public static byte SI                { get { return 15; } }
		public static byte DLE               { get { return 16; } }
		public static byte DC1               { get { return 17; } }
		public static byte DC2               { get { return 18; } }
		public static byte DC3               { get { return 19; } }
		public static byte DC4               { get { return 20; } }
		/// <summary>
		/// NAC holds 21, and NegativeAcknowledge further down returns this same value.
		/// </summary>
		public static byte NAC               { get { return 21; } }
		public static byte SYN               { get { return 22; } }
		public static byte ETB               { get { return 23; } }
		public static byte CAN               { get { return 24; } }
		public static byte EM                { get { return 25; } }
		public static byte SUB               { get { return 26; } }
		public static byte ESC               { get { return 27; } }
		public static byte FS                { get { return 28; } }
		public static byte GS                { get { return 29; } }
		public static byte RS                { get { return 30; } }
		public static byte US                { get { return 31; } }
		/// <summary>
		/// SP, 32, is the first value above the control range. The quoted-printable encoder escapes
		/// it, and its SafeMode decoder writes it in place of an underscore.
		/// </summary>
		public static byte SP                { get { return 32; } }
		/// <summary>
		/// 33 through 47 are punctuation. Exclamation (33) is the lower bound of the first byte
		/// range that the quoted-printable encoder passes through unchanged.
		/// </summary>
		public static byte Exclamation       { get { return 33; } }
		public static byte DoubleQuote       { get { return 34; } }
		public static byte Sharp             { get { return 35; } }
		public static byte Dollers           { get { return 36; } }
		public static byte Percent           { get { return 37; } }
		public static byte Ampersand         { get { return 38; } }
		public static byte Quote             { get { return 39; } }
		/// <summary>
		/// LeftBracket and RightBracket are 40 and 41, the parenthesis characters '(' and ')'. The
		/// square brackets are SquareLeftBracket and SquareRightBracket at 91 and 93.
		/// </summary>
		public static byte LeftBracket       { get { return 40; } }
		public static byte RightBracket      { get { return 41; } }
		public static byte Astarisk          { get { return 42; } }
		/// <summary>
		/// Plus, Slash and Equal are the last three entries of the Base64 table, at indexes 62, 63
		/// and 64.
		/// </summary>
		public static byte Plus              { get { return 43; } }
		public static byte Comma             { get { return 44; } }
		public static byte Minus             { get { return 45; } }
		public static byte Period            { get { return 46; } }
		public static byte Slash             { get { return 47; } }
		/// <summary>
		/// Digit0 to Digit9 run from 48 to 57, so a digit byte minus Digit0 gives its numeric
		/// value, for example Digit7 - Digit0 = 55 - 48 = 7.
		/// </summary>
		public static byte Digit0            { get { return 48; } }
		public static byte Digit1            { get { return 49; } }
		public static byte Digit2            { get { return 50; } }
		public static byte Digit3            { get { return 51; } }
		public static byte Digit4            { get { return 52; } }
		public static byte Digit5            { get { return 53; } }
		public static byte Digit6            { get { return 54; } }
		public static byte Digit7            { get { return 55; } }
		public static byte Digit8            { get { return 56; } }
		public static byte Digit9            { get { return 57; } }
		public static byte Colon             { get { return 58; } }
		public static byte SemiColon         { get { return 59; } }
		public static byte LessThan          { get { return 60; } }
		/// <summary>
		/// Equal (61) is the Base64 padding byte and the default quoted-printable escape byte.
		/// </summary>
		public static byte Equal             { get { return 61; } }
		public static byte GreaterThan       { get { return 62; } }
		/// <summary>
		/// Question (63) is one of the bytes that SafeMode forces the quoted-printable encoder to
		/// escape.
		/// </summary>
		public static byte Question          { get { return 63; } }
		public static byte AtMark            { get { return 64; } }
		/// <summary>
		/// U_A to U_Z are the uppercase letters 65 to 90 and fill Base64 table indexes 0 to 25, so
		/// U_A maps to index 0 and U_Z to index 25.
		/// </summary>
		public static byte U_A               { get { return 65; } }
		public static byte U_B               { get { return 66; } }
		public static byte U_C               { get { return 67; } }
		public static byte U_D               { get { return 68; } }
		public static byte U_E               { get { return 69; } }
		public static byte U_F               { get { return 70; } }
		public static byte U_G               { get { return 71; } }
		public static byte U_H               { get { return 72; } }
		public static byte U_I               { get { return 73; } }
		public static byte U_J               { get { return 74; } }
		public static byte U_K               { get { return 75; } }
		public static byte U_L               { get { return 76; } }
		public static byte U_M               { get { return 77; } }
		public static byte U_N               { get { return 78; } }
		public static byte U_O               { get { return 79; } }
		public static byte U_P               { get { return 80; } }
		public static byte U_Q               { get { return 81; } }
		public static byte U_R               { get { return 82; } }
		public static byte U_S               { get { return 83; } }
		public static byte U_T               { get { return 84; } }
		public static byte U_U               { get { return 85; } }
		public static byte U_V               { get { return 86; } }
		public static byte U_W               { get { return 87; } }
		public static byte U_X               { get { return 88; } }
		public static byte U_Y               { get { return 89; } }
		public static byte U_Z               { get { return 90; } }
		public static byte SquareLeftBracket { get { return 91; } }
		public static byte BackSlash         { get { return 92; } }
		public static byte SquareRightBracket{ get { return 93; } }
		/// <summary>
		/// Caret (94) is the upper bound of the first pass-through range of the quoted-printable
		/// encoder, which leaves UnderScore (95) to be escaped.
		/// </summary>
		public static byte Caret             { get { return 94; } }
		public static byte UnderScore        { get { return 95; } }
		/// <summary>
		/// BackQuote (96) begins the second quoted-printable pass-through range, which ends at
		/// Tilde (126).
		/// </summary>
		public static byte BackQuote         { get { return 96; } }
		/// <summary>
		/// L_A to L_Z are the lowercase letters 97 to 122, each 32 above its uppercase form, for
		/// example L_A 97 = U_A 65 + 32. They fill Base64 table indexes 26 to 51.
		/// </summary>
		public static byte L_A               { get { return 97; } }
		public static byte L_B               { get { return 98; } }
		public static byte L_C               { get { return 99; } }
		public static byte L_D               { get { return 100; } }
		public static byte L_E               { get { return 101; } }
		public static byte L_F               { get { return 102; } }
		public static byte L_G               { get { return 103; } }
		public static byte L_H               { get { return 104; } }
		public static byte L_I               { get { return 105; } }
		public static byte L_J               { get { return 106; } }
		public static byte L_K               { get { return 107; } }
		public static byte L_L               { get { return 108; } }
		public static byte L_M               { get { return 109; } }
		public static byte L_N               { get { return 110; } }
		public static byte L_O               { get { return 111; } }
		public static byte L_P               { get { return 112; } }
		public static byte L_Q               { get { return 113; } }
		public static byte L_R               { get { return 114; } }
		public static byte L_S               { get { return 115; } }
		public static byte L_T               { get { return 116; } }
		public static byte L_U               { get { return 117; } }
		public static byte L_V               { get { return 118; } }
		public static byte L_W               { get { return 119; } }
		public static byte L_X               { get { return 120; } }
		public static byte L_Y               { get { return 121; } }
		public static byte L_Z               { get { return 122; } }
        /// <summary>
        /// Bar is 124, the vertical line '|', and CurlyRightBracket is 125, '}'.
        /// </summary>
        public static byte Bar               { get { return 124; } }
		public static byte CurlyRightBracket { get { return 125; } }
		public static byte Tilde             { get { return 126; } }
		/// <summary>
		/// DEL (127) is the highest 7-bit code. The quoted-printable encoder escapes it and every
		/// byte above it.
		/// </summary>
		public static byte DEL               { get { return 127; } }




		/// <summary>
		/// The long names below are aliases of the short properties above. Each getter reads its
		/// short counterpart, so changing a short value changes its alias too.
		/// </summary>
		public static byte Null                 { get { return Ascii.NUL; } }
		public static byte StartOfHeading       { get { return Ascii.SOH; } }
		public static byte StartOfText          { get { return Ascii.STX; } }
		public static byte EndOfText            { get { return Ascii.ETX; } }
		public static byte EndOfTransmission    { get { return Ascii.EOT; } }
		public static byte Enquiry              { get { return Ascii.ENQ; } }
		public static byte Acknowledge          { get { return Ascii.ACK; } }
		public static byte Bell                 { get { return Ascii.BEL; } }
		public static byte Backspace            { get { return Ascii.BS; } }
		/// <summary>
		/// HorizontalTablation is the tab byte, the only control code the quoted-printable encoder
		/// lets through unescaped.
		/// </summary>
		public static byte HorizontalTablation  { get { return Ascii.HT; } }
		public static byte LineFeed             { get { return Ascii.LF; } }
		public static byte VerticalTablation    { get { return Ascii.VT; } }
		public static byte FormFeed             { get { return Ascii.FF; } }
		public static byte CarriageReturn       { get { return Ascii.CR; } }
		public static byte ShifOut              { get { return Ascii.SO; } }
		public static byte ShiftIn              { get { return Ascii.SI; } }
		public static byte DataLinkEscapee      { get { return Ascii.DLE; } }
		public static byte DeviceControl1       { get { return Ascii.DC1; } }
		public static byte DeviceControl2       { get { return Ascii.DC2; } }
		public static byte DeviceControl3       { get { return Ascii.DC3; } }
		public static byte DeviceControl4       { get { return Ascii.DC4; } }
		public static byte NegativeAcknowledge  { get { return Ascii.NAC; } }
		public static byte SynchronousIdle      { get { return Ascii.SYN; } }
		public static byte EndOfTransmissionBlock { get { return Ascii.ETB; } }
		public static byte Cancel               { get { return Ascii.CAN; } }
		public static byte EndOfMedium          { get { return Ascii.EM; } }
		public static byte SubstituteCharacter  { get { return Ascii.SUB; } }
		public static byte Escape               { get { return Ascii.ESC; } }
		public static byte FileSeparator        { get { return Ascii.FS; } }
		public static byte GroupSeparator       { get { return Ascii.GS; } }
		public static byte RecordSeparator      { get { return Ascii.RS; } }
		public static byte UnitSeparator        { get { return Ascii.US; } }
		/// <summary>
		/// Space repeats SP (32) and Delete repeats DEL (127); these are the only aliases whose
		/// values lie outside 0 to 31.
		/// </summary>
		public static byte Space                { get { return Ascii.SP; } }
		public static byte Delete               { get { return Ascii.DEL; } }
        #endregion
    }
}

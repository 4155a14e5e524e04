using System;

namespace Garvalia.Net.RFC
{
  /// <include file='RFCParseModeFlags.Doc.xml' path='doc/members/member[@name="T:RFCParseModeFlags"]/*'/>
	[Flags]
  public enum RFCParseModeFlags:int
  {
    /// <summary>
    /// 何も行いません
    /// </summary>
    ParseNone=0,

    /// <summary>
    /// 折りたたみ(CRLF)を解消します
    /// </summary>
    ParseFolding=1,

    /// <summary>
    /// コメント文字列(...)を解消します
    /// </summary>
    ParseComment=2,

    /// <summary>
    /// クォート引用文字列("...")を解消します
    /// </summary>
    ParseQuotedString=4,

    /// <summary>
    /// クォートペア文字列(\...)を解消します
    /// </summary>
    ParseQuotedPair=8,

    /// <summary>
    /// エスケープ文字を解消します
    /// </summary>
    ParseEscapedChar=0x10,

    /// <summary>
    /// Quoted-Printable 文字列を解消します
    /// </summary>
    ParseQuotedPrintable=0x20,

    /// <summary>
    /// すべての解析を行います
    /// </summary>
    ParseAll=ParseFolding+ParseComment+ParseQuotedString+ParseQuotedPair+ParseEscapedChar+ParseQuotedPrintable,

		/// <summary>
		/// ローカル部のみを解析します。
		/// </summary>
		ParseLocalPart=0x0400+ParseComment+ParseFolding+ParseQuotedString,
		
		/// <summary>
		/// アドレスのドメイン名称部のみを解析します。
		/// </summary>
		ParseDomain=0x0800+ParseComment+ParseFolding+ParseQuotedPair,

    /// <summary>
    /// 変換時にこのオブジェクトが検出した異常は無視して処理結果を返します。
    /// </summary>
    IgnoreError =0x40000000,
	}
}

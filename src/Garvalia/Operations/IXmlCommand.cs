using System;
using Garvalia;
using Garvalia.Operations;
using System.Xml;

namespace Garvalia.Operations
{
	/// <summary>
	/// XMLから生成されるオブジェクトのインターフェイスです。
	/// </summary>
	public interface IXmlCommand
	{
		/// <summary>
		/// 生成対象であるかを返します。
		/// </summary>
		/// <param name="node">解析対象</param>
		/// <returns>生成可能者を返します。</returns>
		Boolean CanParseXmlCommand(XmlNode node);
		
		/// <summary>
		/// XMLから自分の情報を作成できた場合に呼ばれます。
		/// </summary>
		/// <param name="node">自分の情報が含まれたXmlNode</param>
		void ParseXmlCommand( XmlNode node );

	}
}

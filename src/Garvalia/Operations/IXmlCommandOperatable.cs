using System;
using Garvalia;
using Garvalia.Operations;
using System.Xml;

namespace Garvalia.Operations
{
	/// <summary>
	/// Xml文章に含まれた処理を実行できるIOperatableのクラスです。
	/// 本クラスでは、指定したコマンドでIOperationの生成、処理を行います。
	/// </summary>
	public interface IXmlCommandOperatable
	{
		/// <summary>
		/// 指定したXMLに含まれるIOperationを実行します。
		/// </summary>
		/// <param name="doc">処理を含んだXMLドキュメント</param>
		/// <exception cref="System.Xml.XmlException">指定したXMLの解析中に例外が発生</exception>
		/// <exception cref="System.Reflection.ReflectionTypeLoadException">解析されたタイプ名に該当するオブジェクトが見つからなかった</exception>
		/// <exception cref="System.MissingMethodException">指定された名前の指定されたプロパティのSETメソッドが見つからない</exception>
		void OperateXmlCommand(XmlDocument doc);
		
	}
}

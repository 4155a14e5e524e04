/*
 * Resolves a message key to text in two steps. The calling assembly's Strings resources name a
 * second assembly for the key's first two characters, and that assembly's resources supply the
 * text. Any miss or exception returns the key itself.
 */
using System;
using System.Reflection;
using System.Resources;

namespace Garvalia
{
	/// <summary>
	/// 国際化文字列提供クラスです。 
	/// このクラスでは各国の多国語文字列情報
	/// (通常は文字列情報を記録したC#のリソースファイル)
	/// に記載された文字列を取得します。
	/// </summary>
	public class StringProvider
	{
		private const string QUERY_LIB_NAME = "99110000";
		/// <summary>
		/// 指定したキーで文字列を取得します。
		/// 文字列が見つからない場合は第一引数に指定した文字列を返します。
		/// </summary>
		/// <param name="number">第一引数</param>
		/// <returns>第一引数を元に検索した文字列</returns>
		public static string GetString(string number)
		{
			try
			{
				// Resolves against the assembly whose code called GetString, so each library looks
				// up keys in its own resources.
				Assembly ass = Assembly.GetCallingAssembly();
				string assemblyName = null;
				// A key shorter than two characters throws here, is caught below, and the key is
				// returned unchanged.
				string queryLib = number.Substring(0,2);
				string versionLabel = "";

				// AssemblyNameを取得
				object[] objs = ass.GetCustomAttributes(
					typeof(AssemblyTitleAttribute), false);
				if(objs != null && objs.Length > 0)
				{
					AssemblyTitleAttribute titleAttrib
						= (AssemblyTitleAttribute)(objs[0]);
					assemblyName = titleAttrib.Title;
				}

				ResourceManager rm = new ResourceManager(assemblyName+".Strings",ass);
			
				// 参照先キー取得
				string strLib = rm.GetString(QUERY_LIB_NAME + queryLib,null);
				if(strLib != null)
				{
					ass = Assembly.Load(strLib);
					// VERSIONラベル追加
					objs = ass.GetCustomAttributes(
						typeof(LibCodeAttribute), false);
					if(objs != null && objs.Length > 0)
					{
						LibCodeAttribute libCode
							= (LibCodeAttribute)(objs[0]);
						// Only a LibCode ending in "2" adds the label, which goes after a newline
						// and names that LibCode.
						if(libCode.LibCode.EndsWith("2"))
						{
							versionLabel = "\n(TRYOUT VERSION "
								+ libCode.LibCode + ")";						
						}
					}
					rm = new ResourceManager(strLib+".Strings",ass);
					string ret = rm.GetString(number);
					if(ret != null)
					{
						return ret + versionLabel;
					}
				}
				return number;
			}
			catch
			{
				return number;
			}
		}
	}
}

namespace Garvalia
{
	/// <summary>
	/// 名前でプロパティを設定、取得できるオブジェクトのインターフェイスです。
	/// </summary>
	public interface ICustomProperty
	{
		/// <summary>
		/// 指定した名前のプロパティを設定します。
		/// </summary>
		/// <param name="name">設定するプロパティの名前</param>
		/// <param name="value">設定するプロパティの値</param>
		void SetProperty(string name, object value);
		/// <summary>
		/// 指定した名前のプロパティの値を返します。
		/// </summary>
		/// <param name="name">取得するプロパティの名前</param>
		/// <returns>プロパティの値</returns>
		object GetProperty(string name);
	}
}

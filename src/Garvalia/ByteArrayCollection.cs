using System;
using System.Collections;

namespace Garvalia
{
	/// <summary>
	/// ByteArrayのコレクション
	/// </summary>
	public class ByteArrayCollection : CollectionBase 
	{
		/// <summary>
		/// バイト配列を取得またはセットします。
		/// </summary>
		public byte[] this[int index] 
		{
			// Only a getter is exposed; writes go through Add and Insert, which CollectionBase
			// routes through OnValidate and OnInsert.
			get
			{
				// 範囲
				if(index < 0 || index > List.Count - 1) throw new ArgumentOutOfRangeException();
				return (byte[])List[index];
			}
		}
		/// <summary>
		/// 配列を結合して返します
		/// </summary>
		/// <returns>結合した結果です。</returns>
		public byte[] Join()
		{
			// Two passes are made: the first sums the lengths so the result array is allocated
			// exactly once. For example, parts of 3 and 5 bytes give 8.
			int origLength = 0;
			int pos = 0;
			// 初期化
			foreach(byte[] b in List)
			{
				origLength += b.Length;
			}
			
			// An empty collection yields a zero-length array, not null.
			byte[] result = (byte[])Array.CreateInstance(typeof(byte), origLength);
			
			// コピー
			foreach(byte[] b in List)
			{
				// Parts are copied in list order, and pos advances by each part's length. For
				// parts of 3 and 5 bytes, the second part lands at offset 3.
				Array.Copy(b, 0, result, pos, b.Length);
				pos += b.Length;
			}
			return result;
		}
		/// <summary>
		/// 追加します。
		/// </summary>
		/// <param name="value">追加値</param>
		/// <returns>追加の位置</returns>
		public int Add(byte[] value)
		{
			return List.Add(value);
		}
		/// <summary>
		/// 指定したバイト配列が存在する位置を返します。存在しない場合は -1
		/// </summary>
		/// <param name="value">指定値</param>
		/// <returns>検索結果</returns>
		public int IndexOf(byte[] value)
		{
			// Lookup uses reference equality on arrays, so a different array with the same bytes
			// is not found.
			return List.IndexOf(value);
		}
		/// <summary>
		/// 指定位置に挿入します。
		/// </summary>
		/// <param name="index">追加位置</param>
		/// <param name="value">追加値</param>
		public void Insert(int index, byte[] value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// 要素を除去します。
		/// </summary>
		/// <param name="value">除去要素</param>
		public void Remove(byte[] value)
		{
			List.Remove(value);
		}
		/// <summary>
		/// 指定したバイト配列が存在するかどうかを返します。
		/// </summary>
		/// <param name="value">指定値</param>
		/// <returns>検索結果</returns>
		public bool Contains(byte[] value)
		{
			return List.Contains(value);
		}
		/// <summary>
		/// 挿入時のバリデーション
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			// Every mutation path rejects anything that is not byte[], so the indexer's cast
			// cannot fail.
			if (!(value is byte[] )) throw new ArgumentException("value must be of type byte[].", "value");
		}
		/// <summary>
		/// 除去時のバリデーション
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			if (!(value is byte[] )) throw new ArgumentException("value must be of type byte[].", "value");
		}
		/// <summary>
		/// 設定時のバリデーション
		/// </summary>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			if (!(newValue is byte[] )) throw new ArgumentException("newValue must be of type byte[].", "newValue");
		}
		/// <summary>
		/// 受入時のバリデーション
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is byte[] )) throw new ArgumentException("value must be of type byte[].");
		}
	}
}

#region Using directives

using System;
using System.Collections;

#endregion

namespace Garvalia.Net.RFC.MIME
{
	/// <summary>
	/// MIME メッセージのコレクションを表します。
	/// </summary>
	[Serializable()]
	public class MIMEMessageCollection : CollectionBase
	{
		#region Properties

		/// <summary>
		/// 指定したインデックス位置の要素を取得します。
		/// </summary>
		public MIMEMessage this[int index]
		{
			// The cast always succeeds, because the insert and set hooks reject any item that is
			// not a MIMEMessage.
			get { return (MIMEMessage)List[index]; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// 指定されたオブジェクトを現在の <see cref="MIMEMessageCollection"/> の末尾に追加します。
		/// </summary>
		/// <param name="value">追加されるオブジェクトです。</param>
		/// <returns>新しい要素が追加された位置。</returns>
		public int Add(MIMEMessage value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// 現在の <see cref="MIMEMessageCollection"/> 内の指定したオブジェクトのインデックス位置を返します。
		/// </summary>
		/// <param name="value">検索するオブジェクトです。</param>
		/// <returns>現在の <see cref="MIMEMessageCollection"/> 内での指定した値のインデックス位置。</returns>
		public int IndexOf(MIMEMessage value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// 現在の <see cref="MIMEMessageCollection"/> に指定したオブジェクトを挿入します。
		/// </summary>
		/// <param name="index">
		/// 新しいオブジェクトが挿入される位置の0から始まるインデックスです。
		/// </param>
		/// <param name="value">挿入するオブジェクトです。</param>
		public void Insert(int index, MIMEMessage value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// 現在の <see cref="MIMEMessageCollection"/> から特定のオブジェクト
		/// (の最初の出現箇所)を削除します。
		/// </summary>
		/// <param name="value">削除するオブジェクトです。</param>
		/// <exception cref="ArgumentException">
		/// 引数の型が <see cref="MIMEMessage"/> でない場合。
		/// </exception>
		public void Remove(MIMEMessage value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// 現在の <see cref="MIMEMessageCollection"/> に特定の要素が含まれているかどうかを判断します。
		/// </summary>
		/// <param name="value">検索するオブジェクトを指定します。</param>
		/// <returns>
		/// 現在の <see cref="MIMEMessageCollection"/> に指定した値を持つ要素が
		/// 含まれている場合は <c>true</c>、それ以外の場合は <c>false</c> です。
		/// </returns>
		public bool Contains(MIMEMessage value)
		{
			return List.Contains(value);
		}

		#endregion

		#region Specialized Methods

		/// <summary>
		/// 要素を現在の <see cref="MIMEMessageCollection"/> に挿入したときに実行する処理を指定します。
		/// </summary>
		/// <param name="index">挿入先のインデックスを表す整数。</param>
		/// <param name="value">挿入される要素を表すオブジェクト。</param>
		/// <exception cref="ArgumentException">引数の型が <see cref="MIMEMessage"/> でない場合。</exception>
		protected override void OnInsert(int index, object value)
		{
			// Guards writes made through the untyped IList view, which can pass any object.
			if (!(value is MIMEMessage))
				throw new ArgumentException();
		}

		/// <summary>
		/// 要素を現在の <see cref="MIMEMessageCollection"/> から削除するときに実行する処理を指定します。
		/// </summary>
		/// <param name="index">削除先のインデックスを表す整数。</param>
		/// <param name="value">削除される要素を表すオブジェクト。</param>
		/// <exception cref="ArgumentException">引数の型が <see cref="MIMEMessage"/> でない場合。</exception>
		protected override void OnRemove(int index, object value)
		{
			// Guards removes made through the untyped IList view.
			if (!(value is MIMEMessage))
				throw new ArgumentException();
		}

		/// <summary>
		/// 既存の要素を現在の <see cref="MIMEMessageCollection"/> 内の新しい要素で
		/// 置き換えたときに実行する処理を指定します。
		/// </summary>
		/// <param name="index">既存の要素が新しい要素で置き換えられるインデックスを表す整数。</param>
		/// <param name="oldValue">置き換えられる既存の要素を表すオブジェクト。</param>
		/// <param name="newValue">新しい要素を表すオブジェクト。</param>
		/// <exception cref="ArgumentException">引数の型が <see cref="MIMEMessage"/> でない場合。</exception>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			// Guards replacement by index through the untyped IList view.
			if (!(newValue is MIMEMessage))
				throw new ArgumentException();
		}

		/// <summary>
		/// 要素が現在の <see cref="MIMEMessageCollection"/> コレクションに挿入、
		/// 削除、または置換される前に有効であるかどうかを判断するときに実行する処理を指定します。
		/// </summary>
		/// <param name="value">有効であるかどうかを判断される要素を表すオブジェクト。</param>
		/// <exception cref="ArgumentException">引数の型が <see cref="MIMEMessage"/> でない場合。</exception>
		protected override void OnValidate(object value)
		{
			// Also rejects null, because "is" gives false for null.
			if (!(value is MIMEMessage))
				throw new ArgumentException();
		}

		#endregion
	}
}

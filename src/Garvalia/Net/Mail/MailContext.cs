/*
 * Holds mail-handling defaults as named entries that the typed properties read and write through
 * GetData and SetData, inheriting that storage from MIMEContext. One shared instance lives in a
 * static field: GetContext creates it on first use, and SetContext can replace it, so every caller
 * of GetContext sees the same values until the instance is swapped. GetSenderAddress builds the
 * From text from SenderAddress and DisplayName. GetMessageId hands this context to the pluggable
 * MessageIdGenerator. The nested default generator builds an id from the current time, a shared
 * random number, and either the sender address or the machine name.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using Garvalia.Net.RFC.MIME;

namespace Garvalia.Net.Mail
{
	/// <summary>
	/// メール処理クラスの操作の垣根を超えたパラメタを保持します。
	/// </summary>
	/// <remarks>
	/// 既定の MailContext オブジェクトは
	/// Garvalia.Net.Mail.MailContext.GetContext メソッド経由で取得します。
	/// </remarks>
	[Serializable]
	public class MailContext : MIMEContext, ISerializable
	{
		/// <summary>
		/// Garvalia.Net.Mail の既定 MailContext。
		/// GetContext メソッドは、常にこのオブジェクトを返します。
		/// </summary>
		/// <remarks>
		/// 既定値を変更した場合、
		/// 他のコードに影響を与えるので注意してください。
		/// データの初期化が必要な場合は独自のインスタンスを作成してください。
		/// </remarks>
		private static MailContext _Me = null;

		/// <summary>新しいインスタンスを初期化します。</summary>
		/// <remarks>RM</remarks>
		public MailContext() : base()
		{
		}

		//'--------
		//'シリアライズ
		//'--------
		/// <summary>シリアライズ用</summary>
		/// <remarks>M</remarks>
		protected MailContext(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		//'--------
		//'初期化
		//'--------
		/// <summary>初期化</summary>
		/// <remarks>M</remarks>
		protected override void InitEntries()
		{
			// Gives each key read by a property a starting value. The bool getters unbox without a
			// null check, so their keys must keep bool values. The string keys may stay null.
			SetData("MessageIdGenerator", new DefaultMessageIdGenerator());
			SetData("DefaultCharset", "iso-2022-jp");
			SetData("AddSignature", false);
			SetData("QuoteOriginalMessage", false);
			SetData("MyMailAddress", null);
			SetData("SenderAddress", null);
			SetData("ReplyTo", null);
			SetData("DisplayName", null);
			SetData("SignatureText", null);
			SetData("AddSignatureOnSending", true);
			SetData("QuoteAsRFC822", false);
			SetData("ReplyPrefix", "Re:");
			SetData("ForwardingPrefix", "Fw:");
		}

		//'--------
		//'プロパティ
		//'--------
		/// <summary>処理共通のコンテキスト</summary>
		/// <remarks>M</remarks>
		public static MailContext GetContext()
		{
			// The instance is built only on the first call. SetContext(null) makes the next call
			// build a fresh default.
			if (_Me == null)
			{
				_Me = new MailContext();
			}
			return _Me;
		}
		
		/// <summary>処理共通のコンテキスト</summary>
		/// <remarks>M</remarks>
		public static void SetContext(MailContext context)
		{
			// Replaces the shared instance for all later GetContext callers. It is not copied, so
			// later changes made through the caller's reference are seen by everyone.
			_Me = context;
		}

		/// <summary>処理に使用する既定の文字コード</summary>
		/// <remarks>文字コードを指定していない時に利用されます</remarks>
		/// <remarks>M</remarks>
		public string DefaultCharset
		{
			get
			{
				// The stored value is cast. A non-string under this key makes the getter throw
				// InvalidCastException.
				return (string) GetData("DefaultCharset");
			}
			set
			{
				SetData("DefaultCharset", value);
			}
		}

		/// <summary>$$I 正本に署名を付加して送信するか</summary>
		/// <remarks>M</remarks>
		public bool AddSignature
		{
			get
			{
				return (bool) GetData("AddSignature");
			}
			set
			{
				SetData("AddSignature", value);
			}
		}

		/// <summary>$$I 受信した正本を引用して返信/転送を行うか</summary>
		/// <remarks>M</remarks>
		public bool QuoteOriginalMessage
		{
			get
			{
				return (bool) GetData("QuoteOriginalMessage");
			}
			set
			{
				SetData("QuoteOriginalMessage", value);
			}
		}

		/// <summary>互換用のプロパティ</summary>
		/// <remarks>MMB</remarks>
		[Obsolete("このメソッドは破棄されます。SenderAddressプロパティを使用してください。")]
		public string MyMailAddress
		{
			get
			{
				// Reads and writes the same entry as SenderAddress, so the two properties always
				// agree.
				return SenderAddress;
			}
			set
			{
				SenderAddress = value;
			}
		}

		/// <summary>「差出人」メールアドレス</summary>
		/// <remarks>初心者用</remarks>
		/// <remarks>M</remarks>
		public string SenderAddress
		{
			get
			{
				return (string) GetData("SenderAddress");
			}
			set
			{
				SetData("SenderAddress", value);
			}
		}

		/// <summary>$$I 返信先となるメールアドレス</summary>
		/// <remarks>初心者用ではない</remarks>
		/// <remarks>M</remarks>
		public string ReplyTo
		{
			get
			{
				return (string) GetData("ReplyTo");
			}
			set
			{
				SetData("ReplyTo", value);
			}
		}

		/// <summary>$$I 送信者の表示名</summary>
		/// <remarks>M</remarks>
		public string DisplayName
		{
			get
			{
				return (string) GetData("DisplayName");
			}
			set
			{
				SetData("DisplayName", value);
			}
		}

		/// <summary>$$I 署名ファイルのパス</summary>
		/// <remarks>M</remarks>
		public string SignatureText
		{
			get
			{
				return (string) GetData("SignatureText");
			}
			set
			{
				SetData("SignatureText", value);
			}
		}

		/// <summary>$$I [暫定]正本に署名を付加して送信するか</summary>
		/// <remarks>暫定用</remarks>
		/// <remarks>M</remarks>
		public bool AddSignatureOnSending
		{
			get
			{
				return (bool) GetData("AddSignatureOnSending");
			}
			set
			{
				SetData("AddSignatureOnSending", value);
			}
		}

		/// <summary>$$I 受信時に本文を RFC822メッセージとして参照するかどうか</summary>
		/// <remarks>http://www.ietf.org/rfc/rfc2046.txt</remarks>
		/// <remarks>M</remarks>
		public bool QuoteAsRFC822
		{
			get
			{
				return (bool) GetData("QuoteAsRFC822");
			}
			set
			{
				SetData("QuoteAsRFC822", value);
			}
		}

		//'--------
		//'メソッド
		//'--------
		/// <summary>@メールアドレスを「差出人」用に整形して取得します。</summary>
		/// <remarks>互換用</remarks>
		/// <remarks>MM</remarks>
		[Obsolete("このメソッドは破棄されます。GetSenderAddresssメソッドを使用してください。")]
		public string GetMyAddress()
		{
			return GetSenderAddress();
		}

		/// <summary>@メールアドレスを「差出人」用に整形して取得します。</summary>
		/// <remarks>M</remarks>
		public string GetSenderAddress()
		{
			// A null SenderAddress is an error here, but an empty one passes through unchanged.
			if ((SenderAddress != null))
			{
				// With DisplayName D and SenderAddress S, the result is "D<S>", with no space and
				// no quoting of D. An empty or null DisplayName yields S alone.
				if ((DisplayName != null) && (DisplayName.Length > 0))
				{
					StringBuilder buff = new StringBuilder();
					buff.Append(DisplayName);
					buff.Append("<");
					buff.Append(SenderAddress);
					buff.Append(">");

					return buff.ToString();
				}
				else
				{
					return SenderAddress;
				}
			}
			else
			{
				throw new MailException(StringProvider.GetString("7040110001"));
			}
		}

		/// <summary>メールのメッセージ ID を生成します。</summary>
		/// <remarks>M</remarks>
		public string GetMessageId()
		{
			// The id format depends entirely on the generator in the context's MessageIdGenerator
			// entry. By default, that is DefaultMessageIdGenerator.
			return MessageIdGenerator.Create(this);
		}

		/// <summary>$$I 返信メールの際につける件名のプレフィクス</summary>
		/// <remarks>異なるキャラクターセットではいまいちな結果となる可能性があります</remarks>
		/// <remarks>M</remarks>
		public string ReplyPrefix
		{
			get
			{
				return (string) GetData("ReplyPrefix");
			}
			set
			{
				SetData("ReplyPrefix", value);
			}
		}

		/// <summary>$$I 転送メールの際につける件名のプレフィクス</summary>
		/// <remarks>異なるキャラクターセットではいまいちな結果となる可能性があります</remarks>
		/// <remarks>M</remarks>
		public string ForwardingPrefix
		{
			get
			{
				return (string) GetData("ForwardingPrefix");
			}
			set
			{
				SetData("ForwardingPrefix", value);
			}
		}

		/// <summary>UIDLなどを指定するジェネレーター</summary>
		/// <remarks>M</remarks>
		public IStringGenerator MessageIdGenerator
		{
			get
			{
				return (IStringGenerator) GetData("MessageIdGenerator");
			}
			set
			{
				SetData("MessageIdGenerator", value);
			}
		}

		//'--------
		//'クラス
		//'--------
		/// <summary>既定のメッセージ ID ジェネレータ（RFC1035に則したテキストを作成します）</summary>
		/// <remarks>M</remarks>
		[Serializable()]
		public class DefaultMessageIdGenerator : IStringGenerator
		{
			/// <summary>
			/// Static, so every generator instance draws from one sequence. Random is not
			/// thread-safe, so each draw is taken under a lock on it.
			/// </summary>
			private static readonly System.Random _Random = new System.Random();

			/// <summary>seed から取得した情報と、現在の時刻から uid を作成します。</summary>
			/// <remarks>M</remarks>
			public string Create(object seed)
			{
				// One generator serves every call, so ids made in the same second differ.
				int next;
				lock (_Random)
				{
					next = _Random.Next();
				}
				DateTime now = DateTime.Now;

				// Fourteen digits of local time, year to second, then "_" and the random value in
				// lowercase hex of at least two digits. For example, next = 255 gives "ff".
				String uidstr = String.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}_{6:x2}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, next);

				MailContext context = seed as MailContext;
				// With a MailContext seed that has a sender, the id is "<uid." plus the full
				// sender address plus ">". Any other seed, including null, falls back to "@" plus
				// the machine name.
				if ((context != null) && (context.SenderAddress != null))
				{
					return "<" + uidstr + "." + context.SenderAddress + ">";
				}
				else
				{
					return "<" + uidstr + "@" + System.Environment.MachineName + ">";
				}
			}
		}
	}
}

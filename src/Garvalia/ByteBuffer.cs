using System;
using System.Runtime;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;

namespace Garvalia
{
	/// <summary>
	/// ByteBufferクラスはバイナリデータを扱う際に必要となる機能を備えています。 
	/// 可変長の配列を扱っているようなイメージで使用することが出来ます。
	/// バッファを何のために使用するかは、すげ替わるStreamの実装によって変わってきます。
	/// 本クラスでは、標準でメモリを持つStreamを採用しています。 
	/// </summary>
	[Serializable()]
	public class ByteBuffer : IDisposable, ISerializable
	{
		/// <summary>
		/// スキップ設定の構造体です。 
		/// </summary>
		[Serializable()]
		public sealed class Skip : ISerializable
		{
			/// <summary>
			/// コンストラクタです。ByteBufferのFindメソッドで指定するパラメータに指定します。
			/// </summary>
			/// <param name="start">スキップの開始バイト</param>
			/// <param name="end">スキップの終了バイト</param>
			public Skip (byte start, byte end)
			{
				_Start = start;
				_End = end;
				_Skipping = false;
			}
			#region ISerializable メンバ

			/// <summary>
			/// This constructor is used by the formatter during deserialization; the keys must
			/// match GetObjectData.
			/// </summary>
			private Skip (SerializationInfo info, StreamingContext context)
			{
				_Start = (byte)info.GetValue("Start",typeof(byte));
				_End = (byte)info.GetValue("End",typeof(byte));
				_Skipping = (bool)info.GetValue("Skipping",typeof(bool));
			}
			void ISerializable.GetObjectData (SerializationInfo info, StreamingContext context)
			{
				info.AddValue("Start",_Start);
				info.AddValue("End",_End);
				info.AddValue("Skipping",_Skipping);
			}

			#endregion

			/// <summary>
			/// スキップの開始バイトであればスキップを開始します。
			/// </summary>
			public bool SkipStart(byte b)
			{
				// A byte equal to _Start opens a skip region even if a skip is already running;
				// the caller decides which skip to test.
				if(b == _Start)
				{
					_Skipping = true;
					return true;
				}
				return false;
			}
			/// <summary>
			/// スキップの終了バイトであればスキップを終了します。
			/// </summary>
			public bool SkipEnd(byte b)
			{
				if(b == _End)
				{
					_Skipping = false;
					return true;
				}
				return false;
			}
			private byte _Start;
			private byte _End;
			private bool _Skipping;
			/// <summary>
			/// 実際にスキップをおこなっているかどうか
			/// </summary>
			public bool Skipping
			{
				get{ return _Skipping; }
			}
		}
		/// <summary>
		/// ByteBuffer の作業Streamの作成機能の実装者が実装すべきインターフェース 
		/// </summary>
		public interface IStreamCreator
		{
			/// <summary>
			/// 作業Streamの作成メソッド
			/// </summary>
			/// <returns>作成されたStream</returns>
			Stream CreateStream();
		}
		/// <summary>
		/// メモリに対して Stream を割り当てるIStreamCreatorの実装です。
		/// </summary>
		[Serializable()]
		public class MemoryStreamCreater : IStreamCreator
		{
			#region IStreamCreator メンバ

			/// <summary>
			/// MemoryStream を作成します。
			/// </summary>
			/// <returns>作成されたStream</returns>
			public Stream CreateStream()
			{
				return new MemoryStream();
			}

			#endregion
		}
		/// <summary>
		/// Streamの作成機能を保持し、提供するクラスです。 
		/// signleton として、あらゆるオブジェクトから共有されます。
		/// </summary>
		[Serializable()]
		public class StreamCreator
		{
			/// <summary>
			/// ストリーム製造に使用するGeneratorです。 
			/// </summary>
			private static IStreamCreator _streamCreator = null;

			/// <summary>
			/// The default creator is installed before first use, so CreateStream works without any
			/// setup call.
			/// </summary>
			static StreamCreator ()
			{
				_streamCreator = new MemoryStreamCreater();
			}

			/// <summary>
			/// Streamを作成します。 
			/// Generatorが設定されていない場合は MemoryStream を返します。 
			/// </summary>
			/// <returns></returns>
			public static Stream CreateStream()
			{
				return _streamCreator.CreateStream();
			}
			/// <summary>
			/// ストリーム生成のオブジェクトを設定します。
			/// </summary>
			/// <param name="creator">ストリーム生成オブジェクト</param>
			public static void SetStreamCreator(IStreamCreator creator)
			{
				// Replacing the creator is static and affects every ByteBuffer created afterwards
				// in UseStream mode or reset in that mode.
				_streamCreator = creator;
			}
		}
		/// <summary>
		/// These fields must agree with each other. WrittenBytes is at most BufferSize in array
		/// mode, and ReadBytes is at most WrittenBytes.
		/// </summary>
		private int _BufferSize = DEFAULT_BUFFER_SIZE;
		private int _WrittenBytes = 0;
		private int _ReadBytes = 0;
		private byte[] _Buffer = null;
		private BufferMode _BufferMode = BufferMode.UseByteArray;
		private const int DEFAULT_BUFFER_SIZE = 128;
		private bool _DisposeStream = true;
		private Stream _Stream = null;
		private IList _FindSkips = new ArrayList();
		private Stack _SkipStack = new Stack();

		/// <summary>
		/// 初期化
		/// </summary>
		public ByteBuffer() : this(DefaultBufferMode)
		{
		}
		/// <summary>
		/// バッファモードで初期化します。 
		/// </summary>
		/// <param name="bufferMode"></param>
		public ByteBuffer(BufferMode bufferMode)
		{
			_BufferMode = bufferMode;
			if(bufferMode == BufferMode.UseStream)
			{
				_Stream = StreamCreator.CreateStream();
			}
			else if (bufferMode == BufferMode.UseByteArray)
			{
				// Array mode starts with a 128-byte array, which Write doubles on demand.
				_Buffer = new byte[BufferSize];
			}
			else
			{
				throw new ArgumentException();
			}
		}
		/// <summary>
		/// 指定したサイズで初期化します。 
		/// </summary>
		/// <param name="size"></param>
		public ByteBuffer(int size)
		{
			// A size of 0 is accepted; Write grows it to 1 before doubling.
			if (size < 0)
			{
				throw new ArgumentException(StringProvider.GetString("1040890008"),"size");
			}
			_BufferMode = BufferMode.UseByteArray;
			BufferSize = size;
			_Buffer = new byte[BufferSize];
		}

		/// <summary>
		/// データで初期化します。 
		/// </summary>
		/// <param name="buffer"></param>
		public ByteBuffer(byte[] buffer) : this(buffer,DefaultBufferMode)
		{
		}
		/// <summary>
		/// データと作業方法の指定で初期化します。 
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="bufferMode"></param>
		public ByteBuffer(byte[] buffer,BufferMode bufferMode) : this(bufferMode)
		{
			Write(buffer);
		}

		/// <summary>
		/// ストリーミング情報のための拡張コンストラクタです。 
		/// このオーバーロードと BufferMode.UseStream によるコンストラクタは、外部からのストリーム（なんらかのファイルへのストリーム）により ByteBuffer を生成する場合に使用します。 
		/// </summary>
		/// <param name="stream">ByteBufferの作業ストリーム</param>
		/// <param name="disposeStream">Disposeを呼ぶ際に、streamのDisposeを呼ぶかどうか falseの場合は、InputStreamの官吏はstreamのcloseメソッドで行います。</param>
		public ByteBuffer(Stream stream,bool disposeStream)
		{
			// The caller owns this stream unless disposeStream is true. WrittenBytes starts at 0
			// regardless of what the stream already holds.
			_BufferMode = BufferMode.UseStream;
			_DisposeStream = disposeStream;
			_Stream = stream;
		}

		/// <summary>
		/// バッファのサイズ
		/// </summary>
		protected int BufferSize
		{
			get
			{
				return _BufferSize;
			}
			set
			{
				_BufferSize = value;
			}
		}
		/// <summary>
		/// 書き込んだバイト数
		/// </summary>
		protected int WrittenBytes
		{
			get
			{
				return _WrittenBytes;
			}
			set
			{
				_WrittenBytes = value;
			}
		}
		/// <summary>
		/// 読み込んだバイト数
		/// </summary>
		protected int ReadBytes
		{
			get
			{
				return _ReadBytes;
			}
			set
			{
				_ReadBytes = value;
			}
		}
		/// <summary>
		/// 未読のバイト数
		/// </summary>
		public int RemainBytes
		{
			get
			{
				// This is the count of bytes not yet read. For example, 10 written and 4 read
				// gives 6.
				return WrittenBytes - ReadBytes;
			}
		}
		
		/// <summary>
		/// 作業用のbyte[]です。
		/// 子クラスよりアクセス可能です。
		/// </summary>
		protected byte[] Buffer
		{
			get
			{
				return _Buffer;
			}
			set
			{
				_Buffer = value;
			}
		}
		/// <summary>
		/// 最後の改行(CRLF)から最後までのバイト列の長さを取得します。 
		/// 以前にCRの意味で使用できるCRが挿入されていると、問題があるかもしれません。 
		/// 改行が存在しない場合はその時点でのLengthが返ります。 
		/// </summary>
		public int LastLineLength
		{
			get
			{
				int result = 0;
				// The scan stops at i > 0, so a CRLF must sit at positions 0-1 or later. The count
				// excludes the LF itself.
				for(int i=WrittenBytes-1;i>0;i--)
				{
					byte curr = GetByte(i);
					byte prev = GetByte(i-1);
					// For "ab\r\ncd", the scan finds LF at 3 after counting d and c, and returns
					// 2.
					if(curr == Ascii.LF && prev == Ascii.CR) return result;
					result++;
				}
				// If no CRLF exists, the whole length is returned.
				return WrittenBytes;
			}
		}
		/// <summary>
		/// マーシャリングされたデータを自身にロードしているサブクラスが、
		/// 最後のバイト値を確認する時などの用途で使用するためのメソッドです。 
		/// -1 が返ってきた場合は Stream にバイトが存在しません。 
		/// </summary>
		/// <returns></returns>
		public int GetLast()
		{
			if(WrittenBytes == 0) return -1;
			return GetByte(WrittenBytes - 1);
		}
		/// <summary>
		/// マーシャリングされたデータを自身にロードしているサブクラスが、
		/// 最初のバイト値を確認する時などの用途で使用するためのメソッドです。 
		/// -1 が返ってきた場合は Stream にバイトが存在しません。 
		/// </summary>
		/// <returns></returns>
		public int GetFirst()
		{
			if(WrittenBytes == 0) return -1;
			return GetByte(0);
		}
		/// <summary>
		/// ストリームのbyte列を直接返します。 
		/// </summary>
		/// <returns>byte列</returns>
		public byte[] GetBuffer()
		{
			// In UseStream mode this returns null. In array mode the array holds spare capacity
			// beyond Length.
			return Buffer;
		}
		/// <summary>
		/// 次の読むべきバイトを取得します。
		/// </summary>
		/// <returns>読むべきバイト 終端の場合は -1</returns>
		public int GetNextByte()
		{
			if(ReadBytes < WrittenBytes)
				return GetByte(ReadBytes);
			return -1;
		}
		/// <summary>
		/// 格納されたメモリ量を取得する。 
		/// </summary>
		public int Length
		{
			get
			{
				return _WrittenBytes;
			}
		}

		/// <summary>
		/// 読み込んだバイト数
		/// </summary>
		public int ReadLength
		{
			get
			{
				return _ReadBytes;
			}
		}
		/// <summary>
		/// 状態をリセットして、Streamの使用可能な状態にします。 
		/// </summary>
		public void Reset()
		{
			// 初期化
			_ReadBytes = 0;
			_WrittenBytes = 0;
			// Reset discards all data and shrinks the array back to the default size.
			if(_BufferMode == BufferMode.UseByteArray)
			{
				_BufferSize = DEFAULT_BUFFER_SIZE;
				_Buffer = new byte[BufferSize];
			}
			else if(_BufferMode == BufferMode.UseStream)
			{
				if(_Stream != null && _DisposeStream)
				{
					// A caller-supplied stream (_DisposeStream false) is left open for its owner.
					_Stream.Close();
					_Stream.Dispose();
					_Stream = null;
				}
				// デフォルトの作業生成機構が Stream を作成して返す。
				_Stream = StreamCreator.CreateStream();
				_DisposeStream = true;
			}
		}
		/// <summary>
		/// 指定した位置と長さの byte式を返します。 
		/// </summary>
		/// <param name="start">開始位置</param>
		/// <param name="length">取得数</param>
		/// <returns>抜き出された結果</returns>
		public byte[] Extract(int start,int length)
		{
			byte[] b = new byte[length];
			if(_BufferMode == BufferMode.UseByteArray)
			{
				// No bounds check is done against WrittenBytes here; the caller must stay within
				// Length.
				Array.Copy(Buffer,start,b,0,length);
			}
			else if(_BufferMode == BufferMode.UseStream)
			{
				_Stream.Position = start;
				// 読込
				_Stream.Read(b,0,length);
			}
			return b;
		}
		/// <summary>
		/// バイト列の挿入を行います。 
		/// </summary>
		/// <remarks>
		/// position が Lengthを超えていたら、追加扱いになります。
		/// </remarks>
		/// <param name="buffer">データ</param>
		/// <param name="position">挿入位置</param>
		public void Insert(byte[] buffer,int position)
		{
			// Positions are clamped into the range 0 to WrittenBytes, so inserting out of range
			// appends or prepends.
			if(position > WrittenBytes)
			{
				position = WrittenBytes;
			}
			else if (position < 0)
			{
				position = 0;
			}
			// The read cursor is rewound to split the data. After the rebuild the cursor is 0,
			// because Reset clears it.
			_ReadBytes = 0;
			byte[] d1 = Read(position);
			byte[] d2 = Read(RemainBytes);
			Reset();
			Write(d1);
			Write(buffer);
			Write(d2);
		}

		/// <summary>
		/// 指定したバイト配列を除去する。
		/// </summary>
		/// <param name="stripBytes">除去して欲しいバイト配列</param>
		public void Strip(byte[] stripBytes)
		{
			// ストリップするバイトがなければ何もしない
			if(stripBytes == null) throw new ArgumentException(StringProvider.GetString("1040890009"),"stripbytes") ;
			if(_Buffer == null && _Stream == null) return;
			int keptCount = 0;
			// ストリップ結果を格納するbyte[]
			byte[] buff = new byte[WrittenBytes];
			for(int i=0;i<WrittenBytes;i++)
			{
				// ストリップするバイトを指定した配列に含まれていない場合保存する
				byte b = GetByte(i);
				// stripBytes acts as a set. Every byte equal to any of its members is dropped.
				if(Array.IndexOf(stripBytes,b,0,stripBytes.Length) == -1)
				{
					buff[keptCount] = b;
					// 保存する位置をひとつ増やす
					keptCount++;
				}
			}
			byte[] kept = new byte[keptCount];
			Array.Copy(buff,0,kept,0,keptCount);
			Reset();
			Write(kept);
		}
		/// <summary>
		/// 指定した位置のバイトを取得します。
		/// </summary>
		/// <param name="index">位置</param>
		/// <returns>バイト</returns>
		protected byte GetByte(int index)
		{
			if (_BufferMode == BufferMode.UseByteArray)
			{
				return _Buffer[index];
			}
			else if(_BufferMode == BufferMode.UseStream)
			{
				// Each byte access seeks the stream, which moves the position used by later reads
				// and writes.
				_Stream.Position = index;
				int result = _Stream.ReadByte();
				if(result != -1) return (byte)result;
				// A short stream, where reading past its end gives -1, is reported as a bad
				// argument.
				throw new ArgumentException(StringProvider.GetString("1040890004"));
			}
			else
			{
				throw new GarvaliaException(StringProvider.GetString("1040890001"));
			}
		}
		/// <summary>
		/// バイト列を追加します
		/// </summary>
		/// <param name="data">データ</param>
		/// <returns>ストリームの最後の位置</returns>
		public int Write(byte[] data)
		{
			// Null or empty data is a no-op and still returns the current length.
			if(data == null || data.Length == 0)
			{
				return WrittenBytes;
			}
			// Bufferで作業している時はBufferのサイズの拡張を確認し
			// 拡張が必要な場合は Bufferサイズの更新を行う
			if(_BufferMode == BufferMode.UseByteArray)
			{
				// Capacity doubles until it fits. For example, 128 bytes with 120 used and 20
				// added grows to 256.
				if(BufferSize < WrittenBytes + data.Length)
				{
					// サイズ倍増
					while(BufferSize < WrittenBytes + data.Length) BufferSize = Math.Max(BufferSize * 2, 1);
					// 新しい配列に現行の配列をコピー
					byte[] newBuffer = new byte[BufferSize];
					// Only the old contents are copied; the extra space stays zeroed.
					Array.Copy(Buffer,0,newBuffer,0,Buffer.Length);
					// 差し替え
					Buffer = newBuffer;
				}
			}

			if(_BufferMode == BufferMode.UseByteArray)
			{
				// byte[]に直接コピーする
				Array.Copy(data,0,Buffer,WrittenBytes,data.Length);
			}
			else if(_BufferMode == BufferMode.UseStream)
			{
				// Writes always go at the logical end, whatever the position was left at by an
				// earlier GetByte.
				_Stream.Position = WrittenBytes;
				_Stream.Write(data,0,data.Length);
			}
			WrittenBytes += data.Length;
			return WrittenBytes;
		}
		/// <summary>
		/// 指定したバイトを追加します
		/// </summary>
		/// <param name="source">バイト列</param>
		/// <param name="index">バイト列の開始位置</param>
		/// <param name="length">バイト列の長さ</param>
		/// <returns>ストリームの最後の位置</returns>
		public int Write(byte[] source,int index,int length)
		{
			byte[] newBuff = new byte[length];
			// The requested slice is copied first, so range errors surface from Array.Copy before
			// anything is written.
			Array.Copy(source,index,newBuff,0,length);

			return Write(newBuff);
		}
		/// <summary>
		/// 指定したバイトを追加します
		/// </summary>
		/// <param name="data">データ</param>
		/// <returns>ストリームの最後の位置</returns>
		public int Write(byte data)
		{return Write(new byte[]{data});}

		/// <summary>
		/// 指定したバイトを追加します。 
		/// </summary>
		/// <param name="data">データ</param>
		/// <returns>ストリームの最後の位置</returns>
		public int WriteLine(byte[] data)
		{
			Write(data);
			return Write(new byte[]{Ascii.CR,Ascii.LF});
		}
		/// <summary>
		/// 改行バイトを追加します。
		/// </summary>
		/// <returns>ストリームの最後の位置</returns>
		public int WriteLine()
		{
			return Write(new byte[]{Ascii.CR,Ascii.LF});
		}


		/// <summary>
		/// 一文字取得します
		/// </summary>
		/// <returns></returns>
		public int ReadByte()
		{
			// This returns -1 at the end, so callers can tell the end apart from a byte value of 0
			// to 255.
			if(RemainBytes > 0)
				return Read(1)[0];
			return -1;
		}
		/// <summary>
		/// 全て読取ます。 
		/// </summary>
		/// <returns></returns>
		public byte[] ReadAll()
		{
			return Read(-1);
		}
		/// <summary>
		/// 未読分を読取ます。 
		/// </summary>
		/// <returns></returns>
		public byte[] Read()
		{
			return Read(RemainBytes);
		}
		/// <summary>
		/// 指定したバイト数を読取ます。 
		/// </summary>
		/// <param name="size">指定バイト数</param>
		/// <returns></returns>
		public byte[] Read(int size)
		{
			// 不正なサイズ
			if(size < -1)
			{
				// Any negative size is treated as -1, which means rewind and read everything.
				size = -1;
			}
			if(size == -1)
			{
				// リセットして、全てのバイトを読み出す
				ReadBytes = 0;
				// A -1 size resets the cursor, so ReadAll returns all data regardless of earlier
				// reads.
				size = _WrittenBytes;
			}
			else if(size == 0)
			{
				// 0バイトを読出し場合は、何もせずに返す
				return new byte[0];
			}
			else
			{
				// 溢れるサイズを指定された場合は末尾に設定する
				if(WrittenBytes < ReadBytes + size)
				{
					// An oversized request is cut down to the unread remainder. For example, 10
					// written, 8 read and 5 asked returns 2.
					size = WrittenBytes - ReadBytes;
				}
			}
			byte[] b = new byte[size];
			if(_BufferMode == BufferMode.UseByteArray)
			{
				Array.Copy(Buffer,ReadBytes,b,0,size);
			}
			else if(_BufferMode == BufferMode.UseStream)
			{
				_Stream.Position = ReadBytes;
				// 読込
				_Stream.Read(b,0,size);
			}
			// 読み込みバイト数を + する
			_ReadBytes += size;
			return b;
		}

		/// <summary>
		/// 改行(CRLF)が検出されるまで読込を行います。 
		/// この時、改行(CRLF)自体は読み飛ばされます。  
		/// </summary>
		/// <remarks>
		/// 改行で始まる場合は次行に進むだけとなります。 
		/// また、改行が検出されない場合は残りを最後の行として返します。 
		/// </remarks>
		/// <returns></returns>
		public virtual byte[] ReadLine()
		{
			// An exhausted buffer returns null; an empty line returns a zero-length array instead.
			if(ReadBytes == WrittenBytes) return null;
			int pos = Find(new byte[]{Ascii.CR,Ascii.LF}, ReadBytes);
			
			if(pos == -1)
			{
				// 最後の行を返す
				return Read();
			}
			else
			{
				// LFの位置と、ReadBytess(現状のReaderの読込位置)との差のサイズ取得内容をバイト列へ取り出し
				byte[] result = Read(pos - ReadBytes);
				// 改行文字分をさらに１文字を捨てて１文字進める
				Read(2);
				return result;
			}
		}
		/// <summary>
		/// 指定した byte[] と一致する byte を開始位置から探して返します。 
		/// </summary>
		/// <param name="target">検索に使用する byte[]</param>
		/// <param name="startindex">検索を開始する位置</param>
		/// <returns>検索結果</returns>
		public virtual int Find(byte[] target,int startindex)
		{
			if(target == null) throw new ArgumentNullException("target",StringProvider.GetString("1040890006"));
			// startindex may equal WrittenBytes, which simply finds nothing.
			if(startindex < 0 || startindex > WrittenBytes) throw new ArgumentException(StringProvider.GetString("1040890005"),"startindex");

			for(int i=startindex; i < WrittenBytes; i++)
			{
				byte o = GetByte(i);
				// The skip state lives in _SkipStack across calls. A search that stops inside a
				// skip region leaves it set for the next Find.
				if(CurrentSkip != null && CurrentSkip.SkipEnd(o))
				{
					// An end byte closes the innermost skip; start bytes are checked only when no
					// skip closed on this byte.
					_SkipStack.Pop();
				}
				else
				{
					foreach(Skip skip in FindSkips)
					{
						if(skip.SkipStart(o))
						{
							_SkipStack.Push(skip);
							break;
						}
					}
				}
				// Matches are only tried outside an active skip region, so bytes between start and
				// end markers are not matched.
				if(CurrentSkip == null || ! CurrentSkip.Skipping)
				{
					// The length check keeps the inner loop inside the written data.
					if(GetByte(i) == target[0] && Length >= i+target.Length)
					{
						for(int j=0;j<target.Length;j++)
						{
							if(GetByte(i+j) != target[j]) break;
							if(j == target.Length-1)
							{
								return i;
							}
						}
					}
				}
	
			}
			return -1;
		}
		/// <summary>
		/// 指定したバイトの何れかを検索して、初めに見つけた位置を返します。 
		/// </summary>
		/// <param name="target">指定byte[]</param>
		/// <param name="startindex">検索開始位置</param>
		/// <returns>検索結果</returns>
		public virtual int FindAny(byte[] target, int startindex)
		{
			int leftMostIndex = -1;
			int index;
			foreach(byte b in target)
			{
				// Every target is tried, and the leftmost match overall wins.
				if((index = Find(new byte[]{b},startindex))!= -1 && (leftMostIndex == -1 || index < leftMostIndex))
				{
					leftMostIndex = index;
				}
			}
			return leftMostIndex;
		}
		/// <summary>
		/// 分割を行います。バイト列で指定された位置を検索して、それより前のバイト列を抽出します。 
		/// </summary>
		/// <param name="separator">区切り文字を含むバイト列</param>
		/// <returns>分割結果</returns>
		public ByteArrayCollection Split(byte separator)
		{
			return Split(new byte[]{separator});
		}
		/// <summary>
		/// 分割を行います。バイト列で指定された位置を検索して、それより前のバイト列を抽出します。 
		/// </summary>
		/// <param name="separator">区切り文字を含むバイト列</param>
		/// <returns>分割結果</returns>
		public ByteArrayCollection Split(byte[] separator)
		{
			if(separator == null) throw new ArgumentNullException("separator",StringProvider.GetString("1040890007"));

			int index = 0;
			IList result = new ByteArrayCollection();
			while(true)
			{
				// Find works on absolute positions while Read is relative to the cursor. index -
				// ReadBytes assumes the cursor sits at the previous separator's end.
				index = Find(separator,index);
				// 見つからない場合はループを抜ける
				if(index == -1) break;
				// 見つかった位置までのbyte[]を抽出して、その間の区切り文字を読み進める
				result.Add(Read(index-ReadBytes));
				Read(separator.Length);
				// 区切り文字の後ろから次を探す
				index = ReadBytes;
			}
			// 絶対他にパターンが存在するため最後のbyte[]を抽出して終了
			result.Add(Read(RemainBytes));
			return (ByteArrayCollection)result;
		}
		/// <summary>
		/// 指定したbyte配列を左から順に比較し、組み合わせに合致しない文字で文字列を切り落として、切り落とした結果を返します。 
		/// Streamの直前値は変化しません。
		/// </summary>
		/// <param name="target">ターゲット配列</param>
		/// <returns>LTRIMした結果</returns>
		public byte[] GetLTrim(byte[] target)
		{
			if(target == null) throw new ArgumentNullException("target", StringProvider.GetString("1040890013"));
			// This buffer is never used; only the using block's disposal applies.
			using(ByteBuffer w = new ByteBuffer())
			{
				for(int i=0;i<Length;i++)
				{
					bool exists = false;
					foreach(byte b in target)
					{
						if(GetByte(i) == b)
						{
							exists = true;
							break;
						}
					}
					if(!exists)
					{
						// The result starts at the first byte not in target; the buffer itself and
						// its cursor are unchanged.
						return Extract(i,Length-i);
					}
				}
				// If every byte matches target, an empty array is returned.
				return new byte[0];
			}
		}
		
		/// <summary>
		/// スペースで初めて不一致になる位置から文字列を取得します。 
		/// Streamの直前値は変化しません。
		/// </summary>
		/// <returns>LTRIMした結果</returns>
		public byte[] GetLTrim()
		{
			// The default trim set is space and horizontal tab.
			return GetLTrim(new byte[]{Ascii.SP,Ascii.HT});
		}
		/// <summary>
		/// 指定したバイト配列を左から順に比較し、組み合わせに合致しない文字で文字列を切り落とします。 
		/// ある文字列の先頭の空白除去（LTRIM)などに使用できます。 
		/// </summary>
		/// <param name="target">ターゲット配列</param>
		public void LTrim(byte[] target)
		{
			byte[] newData = GetLTrim(target);
			// Trimming rebuilds the buffer, which also resets the read cursor to 0.
			Reset();
			Write(newData);
		}
		/// <summary>
		/// スペースで初めて不一致になる位置から文字列を切り落とします。 
		/// ある文字列の先頭の空白除去（LTRIM)などに使用できます。 
		/// </summary>
		public void LTrim()
		{
			LTrim(new byte[]{Ascii.SP,Ascii.HT});
		}
		/// <summary>
		/// バイトが指定された値で始まっているかどうかを検査します。
		/// </summary>
		/// <param name="begin">始まり値</param>
		/// <returns>検査結果</returns>
		public bool StartsWith(byte[] begin)
		{
			if(begin == null) throw new ArgumentNullException("begin",StringProvider.GetString("1040890006"));
			// A prefix longer than the data can never match.
			if(WrittenBytes < begin.Length) return false;
			for(int i=0;i<begin.Length;i++)
			{
				if(GetByte(i) != begin[i])
					return false;
			}
			return true;
		}
		/// <summary>
		/// バイトが指定された値で終わっているかどうかを検査します。
		/// </summary>
		/// <param name="end">終わり値</param>
		/// <returns>検査結果</returns>
		public bool EndsWith(byte[] end)
		{
			if(end == null) throw new ArgumentNullException("end",StringProvider.GetString("1040890006"));

			int endIndex = 0;

			// A suffix longer than the data can never match, so false is returned before the loop.
			if(WrittenBytes < end.Length) return false;

			for(int i=WrittenBytes - end.Length; i<WrittenBytes;i++)
			{
				if(GetByte(i) != end[endIndex])
				{
					return false;
				}
				endIndex ++;
			}
			return true;
		}
		/// <summary>
		/// 指定した場所のbyteを削除します。 
		/// BufferMode.UseByteArray の場合は、装置したサイズでReadとWriteを繰り返しながら削除を行います。 
		/// そのため、大きな値に対して実行する場合には非常に非効率です。 
		/// Inputstreamの再実装を行い、Inputstreamの再実装でこのメソッドをオーバーライドするなど、利用形態によって実装を見直してください。 
		/// 
		/// </summary>
		/// <param name="position"></param>
		/// <param name="length"></param>
		[Obsolete("ByteBuffer.Erace()は、今後削除されます。使用しないで下さい。",true)]
		public void Erace(int position,int length)
		{
			int newlength = WrittenBytes - length;
			byte[] newbuffer = new byte[newlength];
			Array.Copy(Buffer,0,newbuffer,0,position);
			Array.Copy(Buffer,position+length,newbuffer,position,WrittenBytes - (position+length));
			_Buffer = newbuffer;
			_BufferSize = newlength;
			_ReadBytes = 0;
			_WrittenBytes = newlength;
		}
		/// <summary>
		/// 作業用キャッシュの作業方法
		/// </summary>
		public enum BufferMode
		{
			/// <summary>
			/// バイト配列を使用する 
			/// </summary>
			UseByteArray,
			/// <summary>
			/// ストリームを使用する
			/// </summary>
			UseStream
		}
		/// <summary>
		/// 見つける対象から、スキップしたい区間があれば、コンストラクタでスキップするペアを作成してAddFindSkipで追加します。 
		/// </summary>
		/// <param name="skip"></param>
		public void AddFindSkip(ByteBuffer.Skip skip)
		{
			// The same Skip instance added twice is kept only once; order of addition sets the
			// order of start checks.
			if(skip == null) throw new ArgumentNullException("skip",StringProvider.GetString("1040890010"));
			if(!_FindSkips.Contains(skip))
			{
				_FindSkips.Add(skip);
			}
		}
		private Skip[] FindSkips
		{
			get
			{
				if(_FindSkips.Count > 0)
				{
					// A copy is returned so Find can iterate while the list changes.
					Skip[] result = 
						(Skip[])Array.CreateInstance(typeof(Skip),_FindSkips.Count);
					_FindSkips.CopyTo(result,0);
					return result;
				}
				else
				{
					return new Skip[0];
				}
			}
		}
		private Skip CurrentSkip
		{
			get
			{
				if(_SkipStack.Count > 0)
				{
					return (Skip)_SkipStack.Peek();
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// 字句解析などの計算処理のために使用するデフォルトの作業バッファのモードです。 
		/// </summary>
		public static BufferMode DefaultBufferMode = BufferMode.UseByteArray;
		#region ISerializable メンバ

		/// <summary>
		/// このオブジェクト自身のデータを使用して SerializationInfo を取得します。これは SerializationInfo オブジェクトの作成、およびそこに動的に接続される細かく制御した SerializationEntry 配列の入力によって実現することができます。コンストラクタではなくメソッドを呼出すことを避けて、情報を返します。
		/// </summary>
		/// <param name="info">情報を取得し、インスタンス化するために常に使用される SerializableInfo メソッドの中におかれています。</param>
		/// <param name="context">情報を取得し、インスタンス化するために常に使用される StreamingContext の場所。具体的に確認される StreamingContext は、呼出し元によって拡張されます。特定の呼出し元はフレームワーク外に存在してもよく、フレームワークは API 拡張性の一部としてそのような呼出し元を提供もできます。</param>
		/// <permission cref="System.Security.Permissions.SecurityPermission">
		/// 直接およびデリゲートを呼出します。
		/// </permission>
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// The keys here must match the deserializing constructor. Stream is serialized as-is.
			info.AddValue("BufferSize",_BufferSize);
			info.AddValue("WrittenBytes",_WrittenBytes);
			info.AddValue("ReadBytes",_ReadBytes);
			info.AddValue("Buffer",_Buffer);
			info.AddValue("FindSkips",_FindSkips);
			info.AddValue("SkipStack",_SkipStack);
			info.AddValue("BufferMode",_BufferMode);
			info.AddValue("Stream",_Stream);
			info.AddValue("DisposeStream",_DisposeStream);
		}

		/// <summary>
		/// ISerializable 実装オブジェクトに入力されるコンストラクタです。
		/// </summary>
		/// <param name="info">直列化するクラスに使用するデータを格納する、保留中の SerializationInfo</param>
		/// <param name="context">送信側のコンテキストが指定される、StreamingContext スタティック構造体。送信側は null であると想定してください。</param>
		public ByteBuffer(SerializationInfo info, StreamingContext context)
		{
			_BufferSize = (int)info.GetValue("BufferSize",typeof(int));
			_WrittenBytes = (int)info.GetValue("WrittenBytes",typeof(int));
			_ReadBytes = (int)info.GetValue("ReadBytes",typeof(int));
			_Buffer = (byte[])info.GetValue("Buffer",typeof(byte[]));
			_FindSkips = (IList)info.GetValue("FindSkips",typeof(ArrayList));
			_SkipStack = (Stack)info.GetValue("SkipStack",typeof(Stack));
			_BufferMode = (BufferMode)info.GetValue("BufferMode",typeof(BufferMode));
			_Stream = (Stream)info.GetValue("Stream",typeof(Stream));
			_DisposeStream = info.GetBoolean("DisposeStream");

		}

		#endregion
		#region IDisposable メンバ
		/// <summary>
		/// ByteBufferを破棄し、関連するStreamを開放します。 
		/// </summary>
		public void Dispose()
		{
			// A stream is only disposed when this buffer owns it; otherwise the caller keeps it
			// open.
			if(_BufferMode == BufferMode.UseStream && _DisposeStream)
			{
				_Stream.Close();
				_Stream.Dispose();
				_Stream = null;
			}
			if(_Buffer != null)
			{
				_Buffer = null;
			}
		}
		/// <summary>
		/// デストラクタ
		/// </summary>
		~ByteBuffer()
		{
			if(_Buffer != null)
			{
				_Buffer = null;
			}
		}
		#endregion
	}
}

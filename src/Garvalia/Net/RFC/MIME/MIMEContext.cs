namespace Garvalia.Net.RFC.MIME
{
	using System;

	/// <summary>
	/// 表すは、 <c>MIMEContext</c> クラスです。
	/// <para>Remarks</para>
	/// <para>(Public Members of Super Class)</para>
	/// <para>このクラスは、インスタンスは、MIME の実装に関する共通の
	/// コンテキストを示します。</para>
	/// </summary>
	/// <preliminary/>
	/// <since>Garvalia.Net 1.0.1133.0</since>
	/// <threadsafe static="true" instance="true" />
	/// <elements>
	///		<element name="(Constructors)" access="public" />
	///		<element name="(Constructors)" access="protected" />
	///		<element name="(Static)" access="public" />
	///		<element name="BoundaryGenerator" access="public" />
	///		<element name="InitEntries" access="protected" override="true" />
	///	</elements>
	[Serializable()]
	public class MIMEContext : Context
	{
		#region Static インスタンスへのアクセス

		/// <summary>
		/// MIME コンテキストの共有インスタンスを取得します。
		/// </summary>
		/// <returns>MIME コンテキストインスタンス。</returns>
		public static MIMEContext GetContext()
		{
			// Created lazily under a lock, so two threads calling at the same moment get the same
			// instance.
			lock (typeof(MIMEContext))
			{
				if (_Me == null)
					_Me = new MIMEContext();
				return _Me;
			}
		}

		/// <summary>
		/// MIME コンテキストの共有インスタンスを設定します。
		/// </summary>
		/// <param name="context">MIME コンテキストインスタンス。</param>
		public static void SetContext(MIMEContext context)
		{
			// Replaces the shared context for every later GetContext call; passing null makes the
			// next call build a new default context.
			_Me = context;
		}

		private static MIMEContext _Me = null;

		#endregion

		/// <summary>
		/// インスタンスを初期化します。
		/// </summary>
		public MIMEContext()
		{
		}

		#region Serialization/Deserialization

		/// <summary>
		/// Override to the constructor for Deserialization.
		/// </summary>
		/// <param name="info">シリアライズデータ</param>
		/// <param name="context">デシリアライズ･コンテキスト</param>
		protected MIMEContext(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context
		) : base(info, context)
		{
		}

		#endregion

		/// <summary>
		/// </summary>
		/// <remarks>
		/// <para>(Public Members of Super Class)</para>
		/// <para><see cref="Garvalia.Context.InitEntries"/></para>
		/// </remarks>
		protected override void InitEntries()
		{
			// Registers the default boundary generator, which callers can replace through
			// BoundaryGenerator.
			SetData("BoundaryGenerator", new DefaultBoundaryGenerator());
		}

		/// <summary>
		/// seed に基づく境界記述子の文字列生成を行う文字列ジェネレータを
		/// 取得または設定します。
		/// </summary>
		/// <value>
		/// seed に基づく境界記述子の文字列生成を行う
		/// <c>IStringGenerator</c> オブジェクト。
		/// </value>
		public IStringGenerator BoundaryGenerator
		{
			// Cast from the stored entry; any value that was stored must implement
			// IStringGenerator.
			get { return (IStringGenerator)GetData("BoundaryGenerator"); }
			set { SetData("BoundaryGenerator", value); }
		}

		#region public interface IStringGenerator

		/// <summary>
		/// ある種の文字列を生成するクラスのインターフェースを
		/// 表します。
		/// </summary>
		public interface IStringGenerator
		{
			/// <summary>
			/// 何らかを基に seed に基づく文字列の生成を行います。
			/// </summary>
			/// <param name="seed">シード</param>
			/// <returns>何らかの文字列</returns>
			string Create(object seed);
		}

		#endregion

		#region public class DefaultBoundaryGenerator : IStringGenerator

		/// <summary>
		/// デフォルトの境界記述子ジェネレータです。
		/// </summary>
		[Serializable()]
		public class DefaultBoundaryGenerator : IStringGenerator
		{
			/// <summary>
			/// 日付と乱数に基づく境界記述子の文字列生成を行います。
			/// </summary>
			/// <param name="seed">シード</param>
			/// <returns>境界記述子の文字列</returns>
			public string Create(object seed)
			{
				DateTime dt = DateTime.Now;
				// One generator serves every call, so boundaries made in the same clock tick differ.
				lock (_Random)
				{
					// The seed is ignored; the date is combined with two random values in hex, giving,
					// for example, "__NEXTPART_20240105_1A2B3C4D_5E6F7A8B".
					return string.Format(
						"__NEXTPART_{0:0000}{1:00}{2:00}_{3:X2}_{4:X2}",
						dt.Year, dt.Month, dt.Day, _Random.Next(), _Random.Next()
					);
				}
			}

			private static readonly Random _Random = new Random();
		}

		#endregion
	}
}

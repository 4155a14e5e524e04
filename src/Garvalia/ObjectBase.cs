/*
 * Gives derived objects three services, each handled by its own helper that is created on first
 * use: named operations and commands, a custom property store, and component-model type
 * description. The constructor calls InitEntries and then InitInstance so subclasses can register
 * operations and set up state. Operation calls go to a CustomOperationManager that owns this
 * object, property reads and writes go to a CustomPropertyManager, and ICustomTypeDescriptor calls
 * go to a GlobalObjectManager. Serialization keeps only the property store. Dispose releases the
 * operation and property managers.
 */
namespace Garvalia
{
	using System;
    using System.Runtime.Serialization;
	using System.ComponentModel;
	using System.Xml;

	using Garvalia.Global;
	using Garvalia.Operations;

    /// <summary>
	/// このクラスは、高機能オブジェクトの基本クラスです。
    /// 　カスタムプロパティ機能を実装する ICustomProperty インターフェースと、
    /// 　カスタム実行機能を実装するオペレーション関連インターフェースを実装し、
    /// 　そのデフォルト実装を提供します。
    /// </summary>
	[Serializable]
    [SystemOperation("Garvalia.Operations.GetCustomPropertyOperation,Garvalia.Operations.SetCustomPropertyOperation")]
	public abstract class ObjectBase : ISerializable, IAsyncCommandOperatable, IXmlCommandOperatable, ICustomProperty, ICustomTypeDescriptor
	{
        #region ObjectBase

		/// <summary>
		/// Operation manager, null until the first operation or command call creates it with this
		/// object as its owner.
		/// </summary>
		private CustomOperationManager _OprMan = null;
		/// <summary>
		/// Custom property store; it is the only state written by GetObjectData and restored by the
		/// deserialization constructor.
		/// </summary>
		private CustomPropertyManager _PropMan = null;
		/// <summary>
		/// Type-descriptor helper, created on the first ICustomTypeDescriptor call. Dispose only
		/// drops the reference, so a later descriptor call builds a new one.
		/// </summary>
		private GlobalObjectManager _GlbMan = null;

        /// <summary>
        /// 高機能オブジェクトのインスタンスを初期化します。
        /// </summary>
        protected ObjectBase()
		{
			// InitEntries runs before InitInstance, so an override of InitInstance can rely on
			// entries registered there. Both are virtual calls made from the base constructor, so
			// a derived override runs before the derived constructor body.
			this.InitEntries();
			this.InitInstance();
		}

        /// <summary>
        /// このインスタンスが生成される最後のタイミングで呼び出されるメソッドです。
        /// 初期化処理が必要なケースに使用してください。
        /// </summary>
        protected virtual void InitInstance()
        {}

        #region ISerializable

        /// <summary>
        /// シリアライズされた内容文字列からインスタンスを復元します。
        /// </summary>
        /// <param name="info">シリアル化に必要な情報</param>
        /// <param name="context">シリアル化した文字列</param>
	    protected ObjectBase(SerializationInfo info, StreamingContext context)
		{
			// Only the property manager is restored. The operation and descriptor managers stay
			// null and are rebuilt lazily, and InitEntries and InitInstance are not called on this
			// path.
			_PropMan = (CustomPropertyManager) info.GetValue("PropMan", typeof(CustomPropertyManager));
		}
        /// <summary>
        /// このインスタンスのプロパティ情報をシリアライズします。
        /// シリアライズ対象としたくない場合は、継承先でオーバーライドしてください。
        /// </summary>
        /// <param name="info">シリアル化に必要な情報</param>
        /// <param name="context">シリアル化した文字列</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Stored under the key "PropMan", which the deserialization constructor reads back. If
			// no property was ever accessed, _PropMan is still null here and is restored as null.
			info.AddValue("PropMan", _PropMan, typeof(CustomPropertyManager));
		}
        #endregion

        /// <summary>
        /// 各インスタンスの独自機能となるオペレーションをDescriptionに登録します。
        /// </summary>
		protected virtual void InitEntries()
		{}

		#region IDisposable メンバ

        /// <summary>
        /// Close メソッドの呼び出しのために用意された IDispose メソッドです。
        /// </summary>
        public virtual void Dispose()
		{
			// The operation and property managers are disposed only if they were ever created.
			if (_OprMan != null)
			{
				_OprMan.Dispose();
			}
			if (_PropMan != null)
			{
				_PropMan.Dispose();
			}
			_GlbMan = null;
		}
		#endregion

        #region IOperatable

        /// <summary>
        /// オペレーションを実行します。
        /// </summary>
        /// <param name="opr">新しく定義されたインスタンスの機能</param>
		void IOperatable.RunOperation(IOperation opr)
		{
			// Every operation entry point repeats this lazy creation, so whichever call comes
			// first builds the single manager that the later calls share.
			if (_OprMan == null)
			{
				_OprMan = new CustomOperationManager(this);
			}
			_OprMan.RunOperation(opr);
		}

        #endregion

        #region ICommandOperable

        /// <summary>
        /// 機能を定義します。
        /// </summary>
        /// <param name="command">機能名</param>
        /// <param name="opr">新しく定義されたインスタンスの機能</param>
        public void AddOperation(string command, IOperation opr)
		{
			if (_OprMan == null)
			{
				_OprMan = new CustomOperationManager(this);
			}
			_OprMan.AddOperation(command, opr);
		}

        /// <summary>
        /// 指定されたコマンドを実行します。コマンドが存在しない場合はエラーになります。
        /// </summary>
        /// <param name="command">機能名</param>
        /// <param name="parameters">機能に対するパラメータ群</param>
        /// <returns>機能から返されるデータ</returns>
        public object RunCommand(string command, params object[] parameters)
		{
			if (_OprMan == null)
			{
				_OprMan = new CustomOperationManager(this);
			}
			return _OprMan.RunCommand(command, parameters);
		}

        #endregion

        #region IAsyncCommandOperatable

        /// <summary>
        /// 指定されたコマンドを非同期で実行し、処理が完了することをコールバックに通知します。
        /// コマンドが存在しない場合はエラーになります。
        /// </summary>
        /// <param name="command">機能名</param>
        /// <param name="callback">コマンド完了時に通知を受けたいオブジェクト</param>
        /// <param name="parameters">機能に対するパラメータ群</param>
        void IAsyncCommandOperatable.AsyncRunCommand(string command, AsyncOperationCallback callback, params object[] parameters)
		{
			if (_OprMan == null)
			{
				_OprMan = new CustomOperationManager(this);
			}
			_OprMan.AsyncRunCommand(command, callback, parameters);
		}
        #endregion

        #region ICustomOperationProxy

        /// <summary>
        /// コマンド名で呼ばれたときの挙動を実装するインターフェイスの実装クラスのインスタンスを登録します。
        /// </summary>
        /// <param name="command">機能名</param>
        /// <param name="proxy">機能の実装</param>
        public void AddOperationProxy(string command, ICustomOperationProxy proxy)
		{
			if (_OprMan == null)
			{
				_OprMan = new CustomOperationManager(this);
			}
			_OprMan.AddOperationProxy(command, proxy);
		}
        #endregion

        #region IXmlCommandOperatable

        /// <summary>
        /// Xml に定義されたコマンドを実行します。
        /// Xml の文法を間違えると実行できません。
        /// </summary>
        /// <param name="doc">命令が記述された文字列</param>
        public void OperateXmlCommand(XmlDocument doc)
		{
			if (_OprMan == null)
			{
				_OprMan = new CustomOperationManager(this);
			}
			_OprMan.OperateXmlCommand(doc);
		}
        #endregion

        #region ICustomProperty

        /// <summary>
        /// 指定された名前のプロパティ情報を取得します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <returns>取得したプロパティ値</returns>
        public object GetProperty(string name)
		{
			// Unlike the other two managers, the property manager is created without an owner;
			// this object is passed on each call instead.
			if (_PropMan == null)
			{
				_PropMan = new CustomPropertyManager();
			}
			return _PropMan.GetPropety(this, name);
		}
        /// <summary>
        /// 指定された名前でプロパティ情報を設定します。
        /// </summary>
        /// <param name="name">プロパティ名</param>
        /// <param name="value">値</param>
        public void SetProperty(string name, object value)
		{
			if (_PropMan == null)
			{
				_PropMan = new CustomPropertyManager();
			}
			_PropMan.SetProperty(this, name, value);
		}
        #endregion

        #region ICustomTypeDescriptor

        /// <summary>
        /// The descriptor members are explicit implementations, reachable only through
        /// ICustomTypeDescriptor, as TypeDescriptor uses it. Each one forwards to the lazily built
        /// GlobalObjectManager.
        /// </summary>
        string ICustomTypeDescriptor.GetClassName()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetClassName();
		}
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetAttributes();
		}
		string ICustomTypeDescriptor.GetComponentName()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetComponentName();
		}
		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetConverter();
		}
		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetDefaultEvent();
		}
		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetDefaultProperty();
		}
		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetEditor(editorBaseType);
		}
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetEvents(attributes);
		}
		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetEvents();
		}
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetProperties(attributes);
		}
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetProperties();
		}
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			if (_GlbMan == null)
			{
				_GlbMan = new GlobalObjectManager(this);
			}
			return _GlbMan.GetPropertyOwner(pd);
		}
        #endregion

        #endregion
    }
}

/*
 * Client that carries a list of IState objects across requests and responses. Before each send,
 * every held state is added to the request if the request implements IStateable. After each
 * receive, the response's states are appended to the client's list, so states build up across
 * exchanges. The list is serialized under "States".
 */
namespace Garvalia.Net.RFC
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;
	using Garvalia;
	using Garvalia.Net.RFC;

	[Serializable]
	public abstract class RFCStateableClient : RFCClient,IStateable,ISerializable
	{

		#region Variables
		/// <summary>
		/// 狀態集合列表
		/// </summary>
		private IList _States=new ArrayList();
		#endregion

		#region Constructors
		protected RFCStateableClient():base()
		{
		}

		protected RFCStateableClient(string host,int port):base(host,port)
		{
		}
		protected RFCStateableClient(SerializationInfo info, StreamingContext context)
			:base(info,context)
		{
			_States=(IList)info.GetValue("States",typeof(ArrayList));
		}

		/// <summary>
		/// The states are stored after what the base class stores.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("States",_States,typeof(ArrayList));
		}
		#endregion

		#region IStateable 成員
		/// <summary>
		/// 取得狀態集合。
		/// </summary>
		/// <returns>
		/// 狀態集合。
		/// </returns>
		public IState[] GetStates()
		{
			// Returns a copy; changing the array does not affect the client's list.
			IState[] states=new IState[_States.Count];
			_States.CopyTo(states,0);
			return states;
		}

		public virtual void AddState(IState state)
		{
			// There is no duplicate check, so a state returned in several responses is added each
			// time.
			_States.Add(state);
		}
		#endregion

		#region Client
		public override void SendRequest(IRequestMessage request, DataTransferCallback callback)
		{
			IStateable requestState=request as IStateable;
			// Requests that are not IStateable pass through unchanged; the same holds for
			// responses in ReceiveResponse.
			if (requestState!=null)
			{
				// States are copied before base.SendRequest, so they are part of the request when
				// it goes out.
				foreach (IState state in GetStates())
				{
					requestState.AddState(state);
				}
			}

			base.SendRequest (request, callback);
		}

		public override IResponseMessage ReceiveResponse(DataTransferCallback callback)
		{
			IResponseMessage message=base.ReceiveResponse (callback);

			IStateable stateable=message as IStateable;
			if (stateable!=null)
			{
				foreach (IState state in stateable.GetStates())
				{
					AddState(state);
				}
			}

			return message;
		}
		#endregion
	}
}

/*
 * Reports, as a bool result, whether a string parses as an RFC address specification. Parse
 * failures can optionally become an RFCException.
 */
using System;
using Garvalia.Operations;
using Garvalia.Net.RFC;
using Garvalia.Net.RFC.Entities;

namespace Garvalia.Net.Mail.MailOperations
{
	/// <summary>指定されたメールアドレスが意図通りのRFC822またはRFC2822に沿ったものであるか検証する</summary>
	public class ValidateEmailAddressOperation : CustomOperationBase
	{
		/// <summary>指定されたメールアドレスが意図通りのRFC822またはRFC2822に沿ったものであるか検証する</summary>
		/// <remarks>成否が得られる</remarks>
		/// <param name='opr'>オペレーション</param>
		/// <param name='mailaddress'>メールアドレス</param>
		/// <param name='throw'>RFCExceptionを投げたいとき（既定値 FALSE）</param>
		public override void Operate(IOperatable opr)
		{
			string addr = null;
			bool throwOnError = false, valid = false;

			object[] prms = GetParameters();

			if (prms == null)
			{
				throw new ArgumentNullException();
			}

			// The first parameter must be a string. The second is optional, and is ignored unless
			// it is a bool.
			if ((prms.Length >= 1) && (prms[0] is string))
			{
				addr = (string) prms[0];

				if ((prms.Length >= 2) && (prms[1] is bool))
				{
					throwOnError = (bool) prms[1];
				}
			}
			else
			{
				throw new ArgumentException();
			}

			// An empty string gives false without an attempt to parse it.
			if ((addr != null)
					&& (addr.Length > 0))
			{
				RFCAddrSpec spec;

				try
				{
					spec = new RFCAddrSpec(addr);
					valid = spec.IsInitialized();
				}
				catch
				{
					// Only an exception from parsing can throw here. When the parse succeeds but
					// IsInitialized is false, the result is false even with throwOnError set.
					if (throwOnError)
					{
						throw new RFCException(StringProvider.GetString("5040500005"), "2822");
					}
				}
			}

			// The result is always a bool, and it stays false on every path except a successful,
			// initialized parse.
			SetResult(valid);
		}
	}
}

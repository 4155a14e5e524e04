/*
 * Models the MIME-Version header field. One constructor wraps an existing parsed field and the
 * other builds the field as ASCII text. Serialization is left entirely to the base class, and
 * MIMEVersion returns the field body.
 */
using System;
using System.Runtime.Serialization;
using Garvalia.Operations;

namespace Garvalia.Net.RFC.MIME
{
	[Serializable]
	[AsCustomOperation]
	public class MIMEVersionHeaderField : MIMEHeaderField
	{
		public MIMEVersionHeaderField(RFCHeaderField prototype)
			: base(prototype)
		{ }

		public MIMEVersionHeaderField(string version)
			: base("MIME-Version", version, System.Text.Encoding.ASCII)
		{ }

		private MIMEVersionHeaderField(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public string MIMEVersion
		{
			get { return this.Body; }
		}
	}
}

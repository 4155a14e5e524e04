/*
 * Names the two transfer encodings MIMETransform can apply to encoded words.
 */
using Garvalia;
using Garvalia.Operations;

namespace Garvalia.Net.RFC.MIME
{
	public enum MIMEEncoding
	{
		Base64, 
		QuotedPrintable,
	}
}

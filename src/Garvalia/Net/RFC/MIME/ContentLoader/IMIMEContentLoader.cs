/*
 * Serializable contract for loaders tied to a MIME message that convert content bytes in both
 * directions.
 */
using System.Runtime.Serialization;

namespace Garvalia.Net.RFC.MIME.ContentLoader
{
	public interface IMIMEContentLoader : ISerializable
	{
		bool Loadable { get; }
		void SetMessage(MIMEMessage message);
		byte[] LoadToContent(byte[] source);
		byte[] LoadFromContent(byte[] source);
	}
}

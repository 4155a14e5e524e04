namespace Garvalia.Transform
{
	/// <summary>
	/// データの嵩変換、圧縮などをおこなう処理を持つトランスフォーム機構のインターフェイスです。
	/// 各ByteBuffer、特に IConnection() などでは IBuffer() へ格納するデータに対して
	/// 実装されたITransform オブジェクトを添付すると、 リードおよびライト時に呼ばれるようになります。
	/// </summary>
	public interface ITransform
	{
		/// <summary>
		/// IBufferに対して書込をおこなう際に、本メソッドを呼ぶようにTransformオブジェクトを添付すると、
		/// <br>ストリームのデータ（byte）をエスケープや圧縮などを行った値で書き込むことができます。
		/// </summary>
		/// <param name="value">書込む値</param>
		/// <returns>IConnectionに書込をおこなう値</returns>
		byte[] Encode(byte[] value);
		/// <summary>
		/// IBufferから読込を行う際に、本メソッドを呼ぶようにTransformオブジェクトを添付すると、
		/// <br>ストリームのデータ（byte）をアンエスケープや解凍などを行った値で返すことができます。
		/// </summary>
		/// <param name="value">読み込んだ値</param>
		/// <returns>IBufferから読込をおこなった値</returns>
		byte[] Decode(byte[] value);
		/// <summary>
		/// Encodeとなった時のサイズを計算するためのメソッドです。writeToで指定する値です。
		/// </summary>
		/// <param name="value">Encodeしたい値</param>
		/// <returns>Encodeの行われた結果、書く記述されるバイト数</returns>
		int ComputeEncodedBytes(byte[] value);
	}
}

using System;

using Garvalia;
using Garvalia.Transform;

namespace Garvalia.Net.RFC
{
	/// <include file='RFCTransform.Doc.xml' path='doc/members/member[@name="T:RFCTransform"]/*'/>
	public class RFCTransform : Garvalia.Transform.ITransform
	{
    
		/// <include file='RFCTransform.Doc.xml' path='doc/members/member[@name="M:SetTransformFlags(RFCParseModeFlags)"]/*'/>
		/// <exception cref="GarvaliaException">Error was occurred in internal processing.</exception>
		public void SetTransformFlags(RFCParseModeFlags flags)
		{

			try
			{
				// The flags are read fresh on every call, so changing them affects later Encode
				// and Decode calls on this instance.
				_TransformFlags = flags;
			}
			catch(Exception ex)
			{
				throw new GarvaliaException(StringProvider.GetString("5040400002"), ex);
			}

		}

    /// <summary>
		/// Holds the object manipulation flags by the transform. 
		/// </summary>
		private RFCParseModeFlags _TransformFlags = RFCParseModeFlags.ParseNone;
    
    #region public member

		/// <include file='RFCTransform.Doc.xml' path='doc/members/member[@name="M:#ctor"]/*'/>
		public RFCTransform()
		{
			// Folding, comments, quoted strings and quoted pairs are all undone by default;
			// address checks and IgnoreError stay off.
			this.SetTransformFlags(RFCParseModeFlags.ParseFolding
				| RFCParseModeFlags.ParseComment
				| RFCParseModeFlags.ParseQuotedString
				| RFCParseModeFlags.ParseQuotedPair);
		}

		/// <include file='RFCTransform.Doc.xml' path='doc/members/member[@name="M:#ctor(RFCParseModeFlags)"]/*'/>
		public RFCTransform(RFCParseModeFlags flags)
		{
			SetTransformFlags(flags);
		}

    #endregion public member


    /// <summary>
		/// Gets a flag indicating whether folding (such as CR LF) is found.
		/// </summary>
		protected bool ParseFolding{ get{ return (this._TransformFlags & RFCParseModeFlags.ParseFolding)>0;}}

		/// <summary>
		/// Gets a flag indicating whether to comment (such as bracket open) have been found.
		/// </summary>
		protected bool ParseComment{ get{ return (this._TransformFlags & RFCParseModeFlags.ParseComment)>0;}}
		
		/// <summary>
		/// Gets a transformation editing whether the string files flag (such as "double quotation marks") is found.
		/// </summary>
		protected bool ParseQuotedString{ get{ return (this._TransformFlags & RFCParseModeFlags.ParseQuotedString)>0;}}

		/// <summary>
		/// Gets a transformation editing whether the paired symbol (such as a backslash) is found.
		/// </summary>
		protected bool ParseQuotedPair{ get{ return (this._TransformFlags & RFCParseModeFlags.ParseQuotedPair)>0;}}

		/// <summary>
		/// Gets a value indicating whether only the local part of an address is parsed.
		/// </summary>
		protected bool ParseLocalPart{ get{ return (this._TransformFlags & RFCParseModeFlags.ParseLocalPart)==RFCParseModeFlags.ParseLocalPart;}}

		/// <summary>
		/// Gets a value indicating whether only the domain part of an address is parsed.
		/// </summary>
		protected bool ParseDomain{ get{ return (this._TransformFlags & RFCParseModeFlags.ParseDomain)==RFCParseModeFlags.ParseDomain;}}

    /// <summary>
    /// Gets a value indicating whether the error occured in the conversion process is ignored.
    /// </summary>
    protected bool IgnoreError{get{return (this._TransformFlags & RFCParseModeFlags.IgnoreError)>0;}}
    
		byte[] ITransform.Encode(byte[] value)
		{
			return EncodeCore(value);
		}
    
		/// <summary>
		/// Decode failures, including RFCException from the address checks, reach the caller
		/// wrapped in GarvaliaException.
		/// </summary>
		byte[] ITransform.Decode(byte[] value)
		{
			return DecodeCore(value);
		}

		/// <include file='RFCTransform.Doc.xml' path='doc/members/member[@name="M:EncodeCore(System.Byte[])"]/*'/>
		protected virtual byte[] EncodeCore(byte[] value)
		{
			try
			{
				using(ByteBuffer buffer = new ByteBuffer(value))
				{
					if(ParseQuotedString)
					{
						// A value already starting and ending with a double quote is returned as
						// is, even if the quotes inside are unbalanced.
						if(!(buffer.StartsWith(new byte[]{Ascii.DoubleQuote}) && buffer.EndsWith(new byte[]{Ascii.DoubleQuote})))
						{
							bool needsQuote = false;
							// Only the first byte is tested against letters and digits, so an
							// empty array fails here and surfaces as GarvaliaException.
							byte chValue = value[0];
							
							//"("、")"、"<"、">"、"@"、 "," 、 ";"   または":" を含む場合
							if(!RFCAscii.IsAlpha(chValue) && !RFCAscii.IsDigit(chValue))
							{
								needsQuote = true;
							}
							//また、文字列中の"CRLF"、"リニアホワイトスペース"などの文字
							if(buffer.FindAny(RFCAscii.LWSP_char, 0) != -1 || buffer.FindAny(RFCAscii.Specials, 0) != -1)
							{
								needsQuote = true;
							}
							
							if(needsQuote)
							{
								// The opening quote goes in at the front and the closing one is
								// appended, so "a b" becomes "\"a b\"" with two added bytes.
								buffer.Insert(new byte[]{Ascii.DoubleQuote}, 0);
								buffer.Write(Ascii.DoubleQuote);
							}
						}
					}

					return buffer.ReadAll();
				}
			}
			catch(Exception ex)
			{
				throw new GarvaliaException(StringProvider.GetString("5040400001"), ex);
			}
		}
		/// <include file='RFCTransform.Doc.xml' path='doc/members/member[@name="M:DecodeCore(System.Byte[])"]/*'/>
		protected virtual byte[] DecodeCore(byte[] value)
		{
			try
			{
				// Starting in folding state drops leading linear white space, as if the value
				// followed a CRLF.
				bool folding = true;
				bool quotedPair = false;
				bool quotedString = false;
				int commentNest = 0;
				int groupNest = 0;

				using(ByteBuffer sourceBuffer = new ByteBuffer(value))
				using(ByteBuffer retBuffer = new ByteBuffer())
				{
					while(sourceBuffer.RemainBytes>0)
					{
						byte chValue = (byte)sourceBuffer.ReadByte();
						//CRLF を調べる
						if(ParseFolding != false && chValue == Ascii.CR)
						{
							// A CR not followed by LF is dropped, and the byte after it carries on
							// through the normal checks.
							chValue = (byte)sourceBuffer.ReadByte();
							
							// Inside the value, a CRLF and all the white space after it read as
							// one space, so "a\r\n\t b" decodes to "a b".
							if(chValue == Ascii.LF && retBuffer.Length > 0 && RFCAscii.IsLwsp_char((byte)sourceBuffer.GetNextByte()))
							{
								while(RFCAscii.IsLwsp_char((byte)sourceBuffer.GetNextByte()))
								{
									sourceBuffer.ReadByte();
								}
								chValue = Ascii.SP;
							}
							else if(chValue == Ascii.LF)
							{
								folding = true;
								continue;
							}
						}
						//CRLFを除いたLWSPが続く間はここでループが発生
						if(ParseFolding != false && folding != false)
						{
							// White space at the start, or after a CRLF that is not a fold, is
							// skipped until the first other byte.
							if(RFCAscii.IsLwsp_char(chValue))
							{
								continue;
							}
							folding = false;
						}
						//quotedpair・バックスラッシュの扱い(その次の":"などもそのまま文字列にすんなりはいるよう)
						if(ParseQuotedPair != false && commentNest == 0 && quotedPair == false && quotedString == false && chValue == Ascii.BackSlash)
						{
							quotedPair = true;
						}
						//バックスラッシュ以外
						//quotedString・ダブルコーテーションの扱い
						else if(ParseQuotedString != false && commentNest == 0 && quotedPair == false && chValue == Ascii.DoubleQuote)
						{
							// Both quote marks are dropped, so "\"x y\"" decodes to "x y".
							if(quotedString)
							{
								quotedString = false;
							}
							else
							{
								quotedString = true;
							}
						}
						//ダブルコーテーション/バックスラッシュ以外
						else
						{
							//comment・コメント("")
							if(ParseComment != false && quotedPair == false && quotedString == false && chValue == Ascii.LeftBracket)
							{
								commentNest++;
							}
							else if(ParseComment != false && quotedPair == false && quotedString == false && chValue == Ascii.RightBracket)
							{
								// Only the closing bracket that brings the depth back to zero is
								// dropped here; a nested one falls through and is discarded by the
								// depth check below.
								commentNest--;
								if(commentNest==0)
								{
									continue;
								}
							}

							if(ParseComment != false && quotedPair == false && quotedString == false && chValue == Ascii.SquareLeftBracket)
							{
								// Square brackets are only counted when ParseComment is on; the
								// closing bracket that ends the outermost group is written and
								// skips the domain checks.
								groupNest++;
							}
							else if(ParseComment != false && quotedPair == false && quotedString == false && chValue == Ascii.SquareRightBracket)
							{
								groupNest--;
								if(groupNest==0)
								{
									retBuffer.Write(chValue);
									continue;
								}
							}

							// The byte after a backslash is copied without any address check.
							if(commentNest == 0 && quotedPair != false)
							{
								retBuffer.Write(chValue);
								quotedPair = false;
								continue;
							}
							else if(commentNest == 0 && quotedString != false)
							{
								retBuffer.Write(chValue);
								continue;
							}
							//LocalPartではDotAtomのみ許される
							else if(commentNest == 0 && ParseLocalPart != false && !RFCAscii.IsDotAtom(chValue))
							{
								if(IgnoreError==false)
								{
									// With IgnoreError set, a byte that is not allowed is silently
									// dropped rather than written.
									throw new RFCException(StringProvider.GetString("5040500003"), "2822");
								}
							}
							else
							{
								//Domainの場合
								//以下では commentNest==0 は検証済み
								if(commentNest == 0 && ParseDomain != false)
								{
									// Nested square brackets are not allowed in a domain.
									if(groupNest > 1)
									{
										if(IgnoreError==false)
										{
											throw new RFCException(StringProvider.GetString("5040500004"), "2822");
										}
									}
									else if(groupNest == 1)
									{
										// dtext (RFC 2822 3.4.1): NO-WS-CTL, 33 to 90 and 94 to 126.
										if(RFCAscii.IsNoWsCtl(chValue) || (33 <= chValue && chValue <= 90) || (94 <= chValue && chValue <= 126))
										{
										}
										else
										{
											if(IgnoreError==false)
											{
												throw new RFCException(StringProvider.GetString("5040500004"), "2822");
											}
										}
									}
									else
									{
										if(!RFCAscii.IsDotAtom(chValue))
										{
											if(IgnoreError==false)
											{
												throw new RFCException(StringProvider.GetString("5040500004"), "2822");
											}
										}
									}
								}

								if(commentNest<1)
								{
									retBuffer.Write(chValue);
									// A closing bracket with no open comment drives the depth
									// below zero; the byte is kept and the depth is reset to zero.
									if(commentNest<0)
									{
										commentNest=0;
									}
								}
							}
						}
					}

					return retBuffer.ReadAll();
				}
			}
			catch(Exception ex)
			{
				throw new GarvaliaException(StringProvider.GetString("5040400001"), ex);
			}
		}

		/// <summary>
		/// Requesting the output size always throws NotSupportedException.
		/// </summary>
		int ITransform.ComputeEncodedBytes(byte[] value)
		{
			// The encoded length is not computed ahead of time; callers must encode and measure
			// the result.
			throw new NotSupportedException(StringProvider.GetString("1040800012"));
		}
	}  
}

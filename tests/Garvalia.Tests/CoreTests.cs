/*
 * Exercises the core library: ByteBuffer line, search, split and edit calls; the Base64,
 * quoted-printable, hash and DES transforms; and encryption through attributes. It also covers
 * named commands on an ObjectBase, run directly, through a proxy, asynchronously and from XML,
 * along with Data, StateableManager, globalized property names, module loading from an assembly
 * file and StringProvider. The nested types are small fixtures that those tests register and run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Garvalia.Global;
using Garvalia.Module;
using Garvalia.Operations;
using Garvalia.Security;
using Garvalia.Security.EncryptTransform;
using Garvalia.Transform;
using Xunit;

namespace Garvalia.Tests
{
	public class CoreTests
	{
		static byte[] A(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		static string S(byte[] bytes)
		{
			return Encoding.ASCII.GetString(bytes);
		}

		/// <summary>
		/// Lower-case hex with no separators, matching how published hash values are usually
		/// written.
		/// </summary>
		static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", "").ToLower();
		}

		[Fact]
		public void ByteBufferReadsWritesAndSearches()
		{
			using (ByteBuffer buffer = new ByteBuffer())
			{
				buffer.WriteLine(A("one"));
				buffer.Write(A("two"));
				// WriteLine ends "one" with CRLF, as ReadAll shows, so only "two" follows the last
				// break and counts toward LastLineLength.
				Assert.Equal(3, buffer.LastLineLength);
				Assert.Equal("one", S(buffer.ReadLine()));
				Assert.Equal("two", S(buffer.ReadLine()));
				// ReadLine gives null once every line has been read, while ReadAll still returns
				// the whole content.
				Assert.Null(buffer.ReadLine());
				Assert.Equal("one\r\ntwo", S(buffer.ReadAll()));
			}
			using (ByteBuffer buffer = new ByteBuffer(A("a \"b,c\" [d,e],f")))
			{
				buffer.AddFindSkip(new ByteBuffer.Skip(Ascii.DoubleQuote, Ascii.DoubleQuote));
				buffer.AddFindSkip(new ByteBuffer.Skip(Ascii.SquareLeftBracket, Ascii.SquareRightBracket));
				// The skips make commas inside quotes and brackets invisible: in a, space, "b,c",
				// space, [d,e], the first comma outside them sits at index 13.
				Assert.Equal(13, buffer.Find(A(","), 0));
				ByteArrayCollection parts = buffer.Split(Ascii.Comma);
				Assert.Equal(2, parts.Count);
				Assert.Equal("f", S(parts[1]));
			}
			using (ByteBuffer buffer = new ByteBuffer(A("ab;c:d")))
			{
				// FindAny returns the first position holding any byte of the set, so the order of
				// the set does not matter; -1 means none is found.
				Assert.Equal(2, buffer.FindAny(A(";x"), 0));
				Assert.Equal(2, buffer.FindAny(A(":;"), 0));
				Assert.Equal(-1, buffer.FindAny(A("xyz"), 0));
				Assert.True(buffer.StartsWith(A("ab")));
				Assert.True(buffer.EndsWith(A(":d")));
				// A suffix longer than the data gives false rather than throwing.
				Assert.False(buffer.EndsWith(A("longer than the data")));
				// Strip removes every occurrence of each byte in the set.
				buffer.Strip(A(";:"));
				Assert.Equal("abcd", S(buffer.ReadAll()));
				buffer.Insert(A("<"), 0);
				// After "<" is inserted the buffer is 5 bytes long, so inserting at 5 appends.
				buffer.Insert(A(">"), 5);
				Assert.Equal("<abcd>", S(buffer.ReadAll()));
			}
			using (ByteBuffer buffer = new ByteBuffer(A(" \t x ")))
			{
				buffer.LTrim();
				Assert.Equal("x ", S(buffer.ReadAll()));
			}
			using (ByteBuffer buffer = new ByteBuffer(A(" \t ")))
			{
				// All-whitespace input trims to an empty buffer.
				buffer.LTrim();
				Assert.Equal(0, buffer.Length);
			}
			using (ByteBuffer buffer = new ByteBuffer(0))
			{
				buffer.Write(A("a----b"));
				ByteArrayCollection parts = buffer.Split(A("--"));
				// Two adjacent "--" separators leave an empty part between them.
				Assert.Equal(new string[] { "a", "", "b" }, new string[] { S(parts[0]), S(parts[1]), S(parts[2]) });
			}
			// The stream-backed mode has to give the same Strip result as the default mode.
			using (ByteBuffer buffer = new ByteBuffer(A("a;b"), ByteBuffer.BufferMode.UseStream))
			{
				buffer.Strip(A(";"));
				Assert.Equal("ab", S(buffer.ReadAll()));
			}
			using (MemoryStream stream = new MemoryStream())
			{
				// The buffer writes through to the caller's stream; the final ToArray shows the
				// written bytes reached that stream.
				using (ByteBuffer buffer = new ByteBuffer(stream, false))
				{
					buffer.WriteLine(A("streamed"));
					buffer.Write(A("tail"));
					Assert.True(buffer.EndsWith(A("tail")));
					Assert.Equal("streamed", S(buffer.ReadLine()));
					Assert.Equal("tail", S(buffer.ReadLine()));
					buffer.Reset();
					Assert.True(stream.CanWrite);
				}
				Assert.Equal("streamed\r\ntail", S(stream.ToArray()));
			}
		}

		[Fact]
		public void Base64AndQuotedPrintable()
		{
			byte[] data = new byte[100];
			for (int i = 0; i < data.Length; i++)
			{
				// i * 7 wraps past 255 when cast, so the data covers varied byte values.
				data[i] = (byte)(i * 7);
			}
			Base64Transform base64 = new Base64Transform();
			// Encode inserts CRLF line breaks; with those stripped, the output must match the
			// framework's base64.
			Assert.Equal(Convert.ToBase64String(data), S(base64.Encode(data)).Replace("\r\n", ""));
			Assert.Equal(data, base64.Decode(base64.Encode(data)));
			Assert.Equal("Zm9vYmFy", S(Base64Transform.FromString("foobar", Encoding.ASCII)));
			Assert.Equal("foobar", Base64Transform.FromByte(A("Zm9vYmFy"), Encoding.ASCII));
			// The '!' is outside the base64 alphabet, so Decode throws.
			Assert.Throws<ArgumentException>(() => base64.Decode(A("Zm9v!mFy")));

			QuotedPrintableTransform qp = new QuotedPrintableTransform();
			string text = "caf\u00e9 = " + new string('x', 100);
			byte[] encoded = qp.Encode(Encoding.UTF8.GetBytes(text));
			// The é is two UTF-8 bytes, each written as =XX, and the space and the equals sign are
			// escaped too.
			Assert.StartsWith("caf=C3=A9=20=3D=20x", S(encoded));
			Assert.Equal(text, Encoding.UTF8.GetString(qp.Decode(encoded)));
			// "=\r\n" is a soft line break and decodes to nothing.
			Assert.Equal("ab", S(qp.Decode(A("a=\r\nb"))));
			// Control bytes, including zero, survive encoding.
			Assert.Equal(new byte[] { 1, 0, 2 }, qp.Decode(qp.Encode(new byte[] { 1, 0, 2 })));
			Assert.Equal(qp.Encode(A("a b")).Length, qp.ComputeEncodedBytes(A("a b")));
			Assert.Equal("caf\u00e9", QuotedPrintableTransform.FromByte(A("caf=C3=A9"), Encoding.UTF8));

			Garvalia.Net.RFC.MIME.MIMEContentMessage html = new Garvalia.Net.RFC.MIME.MIMEContentMessage(Encoding.UTF8);
			html.ContentType = "text/html";
			html.Body = text;
			// The composed message keeps every line within 76 characters, and the soft breaks
			// asserted next show that the long body was wrapped.
			foreach (string line in S(html.MessageSource).Split(new string[] { "\r\n" }, StringSplitOptions.None))
			{
				Assert.True(line.Length <= 76, line);
			}
			Assert.Contains("=\r\n", S(html.BodySource));
			Assert.Equal(text, html.Body);

			QuotedPrintableTransform percent = new QuotedPrintableTransform();
			// With EncodedChar set to '%', escapes read and write as %XX instead of =XX.
			percent.SafeMode = true;
			percent.EncodedChar = Ascii.Percent;
			Assert.Equal("a b", S(percent.Decode(A("a%20b"))));
			Assert.Equal("a b", S(percent.Decode(percent.Encode(A("a b")))));
		}

		[Fact]
		public void HashesMatchPublishedVectors()
		{
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hex(new MD5Transform().Encode(A("abc"))));
			Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Hex(new MD5Transform().Encode(new byte[0])));
			Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(new SHA1Transform().Encode(A("abc"))));
			Assert.Equal("750c783e6ab0b503eaa86e310a5db738", Hex(new HMACMD5Transform("Jefe").Encode(A("what do ya want for nothing?"))));
			// The key is sixteen 0x0B bytes.
			Assert.Equal("9294727a3638bb1c13f48ef8158bfc9d", Hex(new HMACMD5Transform(new string('\v', 16)).Encode(A("Hi There"))));
			// A key longer than the 64-byte block is hashed first (RFC 2104 2).
			Assert.Equal("7144c488a2f7e1c80c30eda722629450", Hex(new HMACMD5Transform(new string('k', 80)).Encode(A("long key"))));
			// Hashes are one-way, so Decode throws.
			Assert.Throws<NotSupportedException>(() => new MD5Transform().Decode(A("x")));
			// Hashes from several threads at once each match their input.
			bool[] same = new bool[4];
			Thread[] threads = new Thread[same.Length];
			for (int t = 0; t < threads.Length; t++)
			{
				// The loop variable is copied so that each thread's delegate keeps its own index
				// instead of sharing t.
				int n = t;
				threads[n] = new Thread(delegate()
				{
					byte[] input = new byte[1000 + n];
					byte[] expected = System.Security.Cryptography.SHA1.Create().ComputeHash(input);
					same[n] = true;
					for (int i = 0; i < 2000; i++)
					{
						// Each thread hashes its own input length 2000 times and compares against
						// the framework SHA1, so any state shared between threads would show up as
						// a mismatch.
						same[n] &= Hex(expected) == Hex(new SHA1Transform().Encode(input));
					}
				});
				threads[n].Start();
			}
			foreach (Thread thread in threads)
			{
				thread.Join();
			}
			Assert.Equal(new bool[] { true, true, true, true }, same);
			Assert.Throws<NotSupportedException>(() => new SHA1Transform().Decode(A("x")));
		}

		/// <summary>
		/// The attribute names DefaultEncryptMethod, and EncryptManager uses it for this transform;
		/// Plain below has no attribute.
		/// </summary>
		[EncryptMethod(typeof(DefaultEncryptMethod))]
		class Secret : ITransform
		{
			public byte[] Encode(byte[] value) { return value; }
			public byte[] Decode(byte[] value) { return value; }
			public int ComputeEncodedBytes(byte[] value) { return 0; }
		}

		[Fact]
		public void EncryptionRoundTrips()
		{
			DESTransform des = new DESTransform();
			byte[] plain = A("s3cret password");
			byte[] first = des.Encode(plain);
			// DES output is the same on every call for the same input, and repeated decodes keep
			// working.
			Assert.Equal(first, des.Encode(plain));
			Assert.NotEqual(plain, first);
			Assert.Equal(plain, des.Decode(first));
			Assert.Equal(plain, des.Decode(first));

			DefaultEncryptMethod method = new DefaultEncryptMethod();
			Assert.Equal(plain, method.Decode(method.Encode(plain)));
			EncryptManager manager = new EncryptManager(new Secret());
			Assert.Equal(plain, manager.Decode(manager.Encode(plain)));
			Assert.NotEqual(plain, manager.Encode(plain));
			// Without the attribute, EncryptManager returns the input unchanged.
			Assert.Equal(plain, new EncryptManager(new CoreTests.Plain()).Encode(plain));

			EncryptedData data = new EncryptedData();
			data.SetData("Pass", "s3cret");
			data.SetData("User", "alice");
			data.SetData("Port", 110);
			Assert.Equal("alice", data.GetData("User"));
			// Reads in any order and repeated reads return the stored values, and the int stays an
			// int.
			Assert.Equal("s3cret", data.GetData("Pass"));
			Assert.Equal("s3cret", data.GetData("Pass"));
			Assert.Equal("alice", data.GetData("User"));
			Assert.Equal(110, data.GetData("Port"));
		}

		class Plain : ITransform
		{
			public byte[] Encode(byte[] value) { return value; }
			public byte[] Decode(byte[] value) { return value; }
			public int ComputeEncodedBytes(byte[] value) { return 0; }
		}

		public class EchoOperation : CustomOperationBase
		{
			/// <summary>
			/// Stores its first parameter in Widget.Seen and returns it prefixed with "echo:".
			/// </summary>
			public override void Operate(IOperatable opr)
			{
				((Widget)opr).Seen = (string)GetParameters()[0];
				SetResult("echo:" + GetParameters()[0]);
			}

			protected override bool ValidateXml(XmlNode node)
			{
				// Only command nodes named Echo are accepted, which is how OperateXmlCommand below
				// skips the node named Other.
				return node.Attributes["name"].Value == "Echo";
			}

			protected override void InitFromXml(XmlNode node)
			{
				// The node's inner text becomes the only parameter.
				Parameters = new object[] { node.InnerText };
			}
		}

		public class Upper : CustomOperationBase, ICustomOperationProxy
		{
			IOperation _Target;

			public IOperation Target
			{
				get { return _Target; }
				set { _Target = value; }
			}

			/// <summary>
			/// Runs the wrapped operation with the same parameters, calling Init before
			/// SetParameter, then upper-cases its string result.
			/// </summary>
			public override void Operate(IOperatable opr)
			{
				_Target.Init();
				_Target.SetParameter(GetParameters());
				_Target.Operate(opr);
				SetResult(((string)_Target.GetResult()).ToUpper());
			}
		}

		/// <summary>
		/// The attribute registers EchoOperation, and the test expects it under the command name
		/// "Echo".
		/// </summary>
		[CustomOperation(typeof(EchoOperation))]
		public class Widget : ObjectBase
		{
			public string Seen;

			[AsCustomOperation]
			public int Twice(int value)
			{
				return value * 2;
			}

			[GlobalizedPropertyName("Widget size")]
			[GlobalizedPropertyDescription("How big the widget is")]
			public int Size
			{
				get { return 3; }
			}
		}

		public class StepOperation : StateableOperationBase
		{
			public override void Operate(IOperatable opr)
			{
				AddState(new State("step", 1));
			}
		}

		public class ChainOperation : CompoundOperation
		{
		}

		[Fact]
		public void NamedOperations()
		{
			Widget widget = new Widget();
			// Twice is reachable as a command because of AsCustomOperation.
			Assert.Equal("echo:x", widget.RunCommand("Echo", "x"));
			Assert.Equal(8, widget.RunCommand("Twice", 4));
			widget.AddOperation("Shout", new EchoOperation());
			// An operation added as "Shout" is expected to be reachable as "ShoutOperation".
			Assert.Equal("echo:y", widget.RunCommand("ShoutOperation", "y"));
			// The proxy wraps Echo, so its result comes back upper-cased.
			widget.AddOperationProxy("Echo", new Upper());
			Assert.Equal("ECHO:Z", widget.RunCommand("Echo", "z"));
			Assert.Throws<ArgumentException>(() => widget.RunCommand("Missing"));

			widget.RunCommand("SetCustomProperty", "color", "red");
			Assert.Equal("red", widget.RunCommand("GetCustomProperty", "color"));
			// A custom property set by command is also visible through GetProperty.
			Assert.Equal("red", widget.GetProperty("color"));

			object result = null;
			ManualResetEvent done = new ManualResetEvent(false);
			((IAsyncCommandOperatable)widget).AsyncRunCommand("Twice", delegate(AsyncOperationState state)
			{
				result = state.Result;
				done.Set();
			}, 21);
			// The callback runs on another thread, so the test waits up to ten seconds before
			// reading the result.
			Assert.True(done.WaitOne(10000));
			Assert.Equal(42, result);

			// Commands started together each get their own result; a failing one reaches its callback.
			object[] results = new object[3];
			CountdownEvent all = new CountdownEvent(3);
			((IAsyncCommandOperatable)widget).AsyncRunCommand("Twice", delegate(AsyncOperationState state) { results[0] = state.Result; all.Signal(); }, 5);
			((IAsyncCommandOperatable)widget).AsyncRunCommand("Echo", delegate(AsyncOperationState state) { results[1] = state.Result; all.Signal(); }, "a");
			((IAsyncCommandOperatable)widget).AsyncRunCommand("Missing", delegate(AsyncOperationState state) { results[2] = state.Result; all.Signal(); });
			Assert.True(all.Wait(10000));
			Assert.Equal(10, results[0]);
			Assert.Equal("ECHO:A", results[1]);
			// The unknown command reaches its callback with the exception as Result, while the
			// other two still get their own values.
			Assert.IsType<ArgumentException>(results[2]);

			ChainOperation inner = new ChainOperation();
			inner.AddOperation(new StepOperation());
			ChainOperation outer = new ChainOperation();
			outer.AddOperation(inner);
			outer.Init();
			outer.Operate(widget);
			// A state added by a step nested inside a compound inside another compound is expected
			// to be visible on the outer one.
			Assert.True(outer.HasState("step"));

			Widget xml = new Widget();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<operations><command name=\"Other\">no</command><command name=\"Echo\">hello</command></operations>");
			xml.OperateXmlCommand(doc);
			Assert.Equal("hello", xml.Seen);
		}

		[Fact]
		public void PropertiesDataAndStates()
		{
			Data data = new Data();
			data.SetData("n", 1);
			Assert.Equal(1, data.GetData("n"));
			data.SetProperty("p", "v");
			Assert.Equal("v", data.GetProperty("p"));

			StateableManager states = new StateableManager();
			states.AddState(new State("mode", "a"));
			states.AddState(new IState[] { new State("mode", "b"), new State("other", 1) });
			Assert.True(states.HasState("mode"));
			// Adding the same name twice keeps both states in order, so GetStates("mode") has two
			// entries and the later one is "b".
			Assert.Equal(2, states.GetStates("mode").Length);
			Assert.Equal("b", states.GetStates("mode")[1].GetState());
			Assert.Equal(3, states.GetStates().Length);
			states.Reset();
			Assert.False(states.HasState("mode"));
		}

		[Fact]
		public void PropertyGridShowsGlobalizedNames()
		{
			// TypeDescriptor reports the texts from the Globalized attributes instead of the
			// property name.
			PropertyDescriptor size = TypeDescriptor.GetProperties(new Widget())["Size"];
			Assert.Equal("Widget size", size.DisplayName);
			Assert.Equal("How big the widget is", size.Description);
		}

		/// <summary>
		/// Static, so other tests in the run can change it; the module test works from the value
		/// read before it loads.
		/// </summary>
		public static int AutoRuns;

		[Module]
		public class CountModule : ModuleBase
		{
			public override string Name { get { return "count"; } }
			public override string Description { get { return "counts"; } }
			/// <summary>
			/// Applies only to Widget, and AutoRun makes it run once when loaded.
			/// </summary>
			public override bool CanApply(Type t) { return t == typeof(Widget); }
			public override bool AutoRun { get { return true; } }

			public override void Operate(IOperatable opr)
			{
				AutoRuns++;
				SetResult(AutoRuns);
			}
		}

		[Fact]
		public void ModulesLoadFromAssemblyFile()
		{
			Widget widget = new Widget();
			int before = AutoRuns;
			new ModuleLoader(widget).LoadModule(typeof(CoreTests).Assembly.Location);
			// Loading runs the module once; running it again by command returns the next count.
			Assert.Equal(before + 1, AutoRuns);
			Assert.Equal(before + 2, widget.RunCommand("CountModule"));
			// A missing module file throws GarvaliaException.
			Assert.Throws<GarvaliaException>(() => new ModuleLoader(widget).LoadModule("/nonexistent/module.dll"));
		}

		[Fact]
		public void StringProviderReturnsTheCode()
		{
			// The test expects the code itself back.
			Assert.Equal("1040110010", StringProvider.GetString("1040110010"));
		}
	}
}

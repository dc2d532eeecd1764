// Stand-in for the safety test apparatus: the electrical safety tester that the measurement screen
// (LordaTia's SafetyTestApparatusMonitor) reaches through the platform's serial port, which does not
// exist here. It opens a pseudo-terminal (Linux /dev/ptmx): its slave end is the serial port that
// the program opens by name (PortName), its master end is the tester, answering the tester's line
// protocol (requests and answers end in CR LF):
//   12345678REM  remote mode: answers "REM" and STX
//   IDN?         identification: answers the maker, model, serial number and firmware
//   12345678MSE  last measurement: answers it as a JSON object (VisualCheckPassed -1 when none)
//   12345678MSD  deletes the last measurement; no answer
// A pseudo-terminal has no modem lines: the line's modem signals come from libsafetyline.so (see
// line.c), which the stand-in maps in for Mono's serial port with Mono's dllmap when it starts.
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SafetyTester
{
	public sealed class SafetyTestApparatus : IDisposable
	{
		private const char Stx = (char)0x02;
		private const string NoMeasurement = "{\"VisualCheckPassed\": -1}";

		private readonly int master;
		private readonly int slave;
		private readonly Thread thread;
		private readonly List<string> requests = new List<string>();
		private volatile bool stopped;

		/// <summary>The serial port that the program opens: the pseudo-terminal's slave device (/dev/pts/N).</summary>
		public string PortName { get; }

		/// <summary>The last measurement as the tester sends it (a JSON object); null when the tester holds none.</summary>
		public string Measurement { get; set; }

		/// <summary>The identification that IDN? answers.</summary>
		public string Identification { get; set; } = "SAFETYTEST,ST-STANDIN,0001,1.0";

		/// <summary>The requests received, in order, without their CR LF.</summary>
		public string[] Requests
		{
			get
			{
				lock (requests)
					return requests.ToArray();
			}
		}

		static SafetyTestApparatus()
		{
			var line = Path.Combine(Path.GetDirectoryName(typeof(SafetyTestApparatus).Assembly.Location), "libsafetyline.so");
			mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", line, "set_signal");
		}

		public SafetyTestApparatus(string measurement = null)
		{
			Measurement = measurement;
			master = posix_openpt(O_RDWR | O_NOCTTY);
			if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
				throw new InvalidOperationException("No pseudo-terminal: errno " + Marshal.GetLastWin32Error());
			PortName = Marshal.PtrToStringAnsi(ptsname(master));
			// The tester keeps the slave open too, so that the line stays up while the program
			// closes and opens its port; the line is raw (no echo, no CR/LF translation).
			slave = open(PortName, O_RDWR | O_NOCTTY);
			var termios = new byte[256];
			if (slave < 0 || tcgetattr(slave, termios) != 0)
				throw new InvalidOperationException("Cannot open " + PortName);
			cfmakeraw(termios);
			tcsetattr(slave, 0, termios);
			thread = new Thread(Serve) { IsBackground = true, Name = "Safety tester " + PortName };
			thread.Start();
		}

		public void Dispose()
		{
			stopped = true;
			thread.Join(2000);
			close(slave);
			close(master);
		}

		private void Serve()
		{
			var line = new StringBuilder();
			var buffer = new byte[256];
			var poll = new PollFd { fd = master, events = POLLIN };
			while (!stopped)
			{
				if (Poll(ref poll, 1, 100) <= 0 || (poll.revents & POLLIN) == 0)
					continue;
				var count = read(master, buffer, (IntPtr)buffer.Length).ToInt32();
				if (count <= 0)
					continue;
				line.Append(Encoding.UTF8.GetString(buffer, 0, count));
				int end;
				while ((end = line.ToString().IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
				{
					var request = line.ToString(0, end);
					line.Remove(0, end + 2);
					Answer(request);
				}
			}
		}

		private void Answer(string request)
		{
			lock (requests)
				requests.Add(request);
			switch (request)
			{
				case "12345678REM":
					Send("REM" + Stx);
					break;
				case "IDN?":
					Send(Identification);
					break;
				case "12345678MSE":
					Send(Measurement ?? NoMeasurement);
					break;
				case "12345678MSD":
					Measurement = null;
					break;
			}
		}

		private void Send(string answer)
		{
			var bytes = Encoding.UTF8.GetBytes(answer + "\r\n");
			write(master, bytes, (IntPtr)bytes.Length);
		}

		private const int O_RDWR = 2;
		private const int O_NOCTTY = 0x100;
		private const short POLLIN = 1;

		[StructLayout(LayoutKind.Sequential)]
		private struct PollFd
		{
			public int fd;
			public short events;
			public short revents;
		}

		[DllImport("__Internal")]
		private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

		[DllImport("libc", SetLastError = true)]
		private static extern int posix_openpt(int flags);

		[DllImport("libc", SetLastError = true)]
		private static extern int grantpt(int fd);

		[DllImport("libc", SetLastError = true)]
		private static extern int unlockpt(int fd);

		[DllImport("libc")]
		private static extern IntPtr ptsname(int fd);

		[DllImport("libc", SetLastError = true)]
		private static extern int open(string path, int flags);

		[DllImport("libc")]
		private static extern int close(int fd);

		[DllImport("libc")]
		private static extern int tcgetattr(int fd, byte[] termios);

		[DllImport("libc")]
		private static extern int tcsetattr(int fd, int actions, byte[] termios);

		[DllImport("libc")]
		private static extern void cfmakeraw(byte[] termios);

		[DllImport("libc", EntryPoint = "poll")]
		private static extern int Poll(ref PollFd fds, uint count, int timeout);

		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
	}
}

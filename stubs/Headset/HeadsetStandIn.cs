// Stands in for the EEG headset device: a pseudo-terminal whose far end reads like the headset's
// serial line, streaming one packet a second with the current attention, meditation and signal
// quality. Not part of the game; the game opens DevicePath as it would the headset's port.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Headset
{
    public sealed unsafe class HeadsetStandIn : IDisposable
    {
        // Linux values (the same on x64 and arm64).
        const int O_RDWR = 0x2;
        const int O_NOCTTY = 0x100;
        const int O_NONBLOCK = 0x800;
        const int F_GETFL = 3;
        const int F_SETFL = 4;
        const int TCSANOW = 0;
        const int EINTR = 4;
        const int EAGAIN = 11;

        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern nint write(int fd, byte* buffer, nint count);
        [DllImport("libc", SetLastError = true)] static extern int fcntl(int fd, int cmd, int arg);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte* termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int actions, byte* termios);
        [DllImport("libc")] static extern void cfmakeraw(byte* termios);

        /// <summary>Sync byte; a packet starts with two of them.</summary>
        public const byte Sync = 0xAA;
        public const byte CodePoorSignal = 0x02;
        public const byte CodeAttention = 0x04;
        public const byte CodeMeditation = 0x05;
        /// <summary>Band powers: a long row (code, length 24, 24 bytes) that readers skip.</summary>
        public const byte CodeBandPowers = 0x83;

        int master = -1;
        int slave = -1;
        readonly object writeLock = new object();
        Thread thread;
        ManualResetEventSlim stopping;
        volatile int attention, meditation, signal = 200;

        /// <summary>The device path to open as the headset's serial port, e.g. /dev/pts/3.</summary>
        public string DevicePath { get; }

        /// <summary>Attention 0..100 sent in the next packets.</summary>
        public int Attention { get => attention; set => attention = value; }
        /// <summary>Meditation 0..100 sent in the next packets.</summary>
        public int Meditation { get => meditation; set => meditation = value; }
        /// <summary>Poor signal quality 0..200 (0 = good, 200 = off the head) sent in the next packets.</summary>
        public int Signal { get => signal; set => signal = value; }

        /// <summary>Number of packets written so far (by the stream and by Send).</summary>
        public int PacketsSent { get; private set; }

        public HeadsetStandIn(int attention = 0, int meditation = 0, int signal = 200)
        {
            this.attention = attention;
            this.meditation = meditation;
            this.signal = signal;

            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0)
                throw Error("posix_openpt");
            try
            {
                if (grantpt(master) != 0)
                    throw Error("grantpt");
                if (unlockpt(master) != 0)
                    throw Error("unlockpt");
                IntPtr name = ptsname(master);
                if (name == IntPtr.Zero)
                    throw Error("ptsname");
                DevicePath = Marshal.PtrToStringAnsi(name);

                // Writes never block the stream: with no one reading, a full line drops packets.
                int flags = fcntl(master, F_GETFL, 0);
                if (flags < 0 || fcntl(master, F_SETFL, flags | O_NONBLOCK) < 0)
                    throw Error("fcntl");

                // Kept open for the stand-in's life: the line stays up, so bytes written before the
                // game opens the port wait for it instead of being lost. Raw mode so that every byte
                // (0xAA, CR, XON...) passes unchanged and nothing is echoed back.
                slave = open(DevicePath, O_RDWR | O_NOCTTY);
                if (slave < 0)
                    throw Error("open " + DevicePath);
                byte* termios = stackalloc byte[256];
                if (tcgetattr(slave, termios) != 0)
                    throw Error("tcgetattr");
                cfmakeraw(termios);
                if (tcsetattr(slave, TCSANOW, termios) != 0)
                    throw Error("tcsetattr");
            }
            catch
            {
                CloseFds();
                throw;
            }
        }

        /// <summary>One packet with the current values.</summary>
        public byte[] Packet() => Encode(attention, meditation, signal);

        /// <summary>
        /// One packet: AA AA, payload length, payload, checksum (inverted low byte of the payload's
        /// sum). Payload rows: 02 signal, 83 24 (band powers, zero), 04 attention, 05 meditation.
        /// </summary>
        public static byte[] Encode(int attention, int meditation, int signal)
        {
            byte[] payload = new byte[2 + 2 + 24 + 2 + 2];
            int i = 0;
            payload[i++] = CodePoorSignal;
            payload[i++] = ToByte(signal);
            payload[i++] = CodeBandPowers;
            payload[i++] = 24;
            i += 24;
            payload[i++] = CodeAttention;
            payload[i++] = ToByte(attention);
            payload[i++] = CodeMeditation;
            payload[i++] = ToByte(meditation);
            return Frame(payload);
        }

        /// <summary>Wraps a payload (under 170 bytes) in sync bytes, length and checksum.</summary>
        public static byte[] Frame(byte[] payload)
        {
            if (payload.Length >= 170)
                throw new ArgumentException("payload must be under 170 bytes", nameof(payload));
            byte[] packet = new byte[payload.Length + 4];
            packet[0] = Sync;
            packet[1] = Sync;
            packet[2] = (byte)payload.Length;
            int sum = 0;
            for (int i = 0; i < payload.Length; i++)
            {
                packet[3 + i] = payload[i];
                sum += payload[i];
            }
            packet[packet.Length - 1] = Checksum(sum);
            return packet;
        }

        public static byte Checksum(int payloadSum) => (byte)(~payloadSum & 0xFF);

        static byte ToByte(int value) => (byte)Math.Clamp(value, 0, 255);

        /// <summary>Streams one packet a second on a background thread, the first one at once.</summary>
        public void Start()
        {
            if (master < 0)
                throw new ObjectDisposedException(nameof(HeadsetStandIn));
            if (thread != null)
                return;
            stopping = new ManualResetEventSlim(false);
            var stop = stopping;
            thread = new Thread(() =>
            {
                do
                    Send();
                while (!stop.Wait(1000));
            }) { IsBackground = true, Name = "headset stand-in" };
            thread.Start();
        }

        /// <summary>Stops the stream; the device stays open, and Start streams again.</summary>
        public void Stop()
        {
            if (thread == null)
                return;
            stopping.Set();
            thread.Join();
            stopping.Dispose();
            thread = null;
            stopping = null;
        }

        /// <summary>Writes one packet with the current values now.</summary>
        public void Send()
        {
            Write(Packet());
            lock (writeLock)
                PacketsSent++;
        }

        /// <summary>
        /// Writes raw bytes to the line (e.g. a bad or a split packet). Returns how many were
        /// written: fewer when the line is full because no one reads it.
        /// </summary>
        public int Write(byte[] bytes) => Write(bytes, 0, bytes.Length);

        public int Write(byte[] bytes, int offset, int count)
        {
            lock (writeLock)
            {
                if (master < 0)
                    throw new ObjectDisposedException(nameof(HeadsetStandIn));
                int done = 0;
                fixed (byte* p = bytes)
                {
                    while (done < count)
                    {
                        nint n = write(master, p + offset + done, count - done);
                        if (n < 0)
                        {
                            int errno = Marshal.GetLastPInvokeError();
                            if (errno == EINTR)
                                continue;
                            if (errno == EAGAIN)
                                break;
                            throw Error("write");
                        }
                        done += (int)n;
                    }
                }
                return done;
            }
        }

        public void Dispose()
        {
            Stop();
            lock (writeLock)
                CloseFds();
        }

        void CloseFds()
        {
            if (slave >= 0)
                close(slave);
            if (master >= 0)
                close(master);
            slave = master = -1;
        }

        static Exception Error(string call)
        {
            int errno = Marshal.GetLastPInvokeError();
            return new InvalidOperationException(call + " failed: " + Marshal.GetPInvokeErrorMessage(errno) + " (errno " + errno + ")");
        }
    }
}

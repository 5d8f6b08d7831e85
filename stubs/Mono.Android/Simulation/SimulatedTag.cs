// Stand-in for the tool's tag: an NTAG I2C plus 1k answering GET_VERSION, PWD_AUTH, FAST_READ and WRITE as
// NXP's datasheet gives them. Its image is 232 pages of 4 bytes: the 7-byte UID in pages 0-1, AUTH0 in
// page 227 (byte 3), ACCESS in page 228 (bit 7 of byte 0 protects reads too), PWD in page 229, PACK in
// page 230. PWD and PACK read back as zeros.
using System;
using System.IO;
using System.Linq;

namespace Android.Simulation
{
    public sealed class SimulatedTag
    {
        public const int PageCount = 232;
        public const int PageSize = 4;

        private const byte GetVersion = 0x60;
        private const byte PwdAuth = 0x1B;
        private const byte FastRead = 0x3A;
        private const byte Write = 0xA2;
        private const byte Ack = 0x0A;
        private const byte Nak = 0x00;
        private const int Auth0Page = 227;
        private const int AccessPage = 228;
        private const int PwdPage = 229;
        private const int PackPage = 230;

        private static readonly byte[] Version = { 0x00, 0x04, 0x04, 0x05, 0x02, 0x02, 0x13, 0x03 };

        private readonly byte[] _memory;
        private bool _isAuthenticated;
        private bool _isInField;

        public SimulatedTag(byte[] image)
        {
            if (image.Length != PageCount * PageSize)
            {
                throw new ArgumentException($"A tag image has {PageCount * PageSize} bytes.", nameof(image));
            }
            _memory = (byte[])image.Clone();
        }

        public static SimulatedTag Load(string path) => new SimulatedTag(File.ReadAllBytes(path));

        public byte[] Uid => new[] { _memory[0], _memory[1], _memory[2], _memory[4], _memory[5], _memory[6], _memory[7] };

        /// <summary>
        /// The whole memory as it stands, PWD and PACK included.
        /// </summary>
        public byte[] Memory
        {
            get
            {
                lock (_memory)
                {
                    return (byte[])_memory.Clone();
                }
            }
        }

        /// <summary>
        /// When set, the tag leaves the field after answering that many more commands.
        /// </summary>
        public int? CommandsUntilRemoved { get; set; }

        public bool IsInField
        {
            get => _isInField;
            set
            {
                // Leaving the field powers the chip down, which ends its authentication.
                _isInField = value;
                _isAuthenticated = false;
            }
        }

        /// <summary>
        /// Answers one command; a tag out of the field throws, as the phone's transceive does.
        /// </summary>
        public byte[] Answer(byte[] command)
        {
            lock (_memory)
            {
                if (CommandsUntilRemoved == 0)
                {
                    IsInField = false;
                }
                if (!IsInField)
                {
                    throw new Java.IO.IOException("Tag was lost.");
                }
                CommandsUntilRemoved--;

                switch (command.Length > 0 ? command[0] : (byte)0)
                {
                    case GetVersion when command.Length == 1:
                        return (byte[])Version.Clone();
                    case PwdAuth when command.Length == 5:
                        _isAuthenticated = command.Skip(1).SequenceEqual(Page(PwdPage));
                        return _isAuthenticated ? Page(PackPage).Take(2).ToArray() : new[] { Nak };
                    case FastRead when command.Length == 3 && command[1] <= command[2] && command[2] < PageCount:
                        return Read(command[1], command[2]);
                    case Write when command.Length == 6 && command[1] >= 3 && command[1] < PageCount:
                        return WritePage(command[1], command.Skip(2).ToArray());
                    default:
                        return new[] { Nak };
                }
            }
        }

        private byte[] Read(int startPage, int endPage)
        {
            var readProtected = (_memory[AccessPage * PageSize] & 0x80) != 0;
            if (readProtected && endPage >= Auth0 && !_isAuthenticated)
            {
                return new[] { Nak };
            }

            var data = new byte[(endPage - startPage + 1) * PageSize];
            Array.Copy(_memory, startPage * PageSize, data, 0, data.Length);
            foreach (var secret in new[] { PwdPage, PackPage }.Where(p => p >= startPage && p <= endPage))
            {
                Array.Clear(data, (secret - startPage) * PageSize, PageSize);
            }
            return data;
        }

        private byte[] WritePage(int page, byte[] data)
        {
            if (page >= Auth0 && !_isAuthenticated)
            {
                return new[] { Nak };
            }

            Array.Copy(data, 0, _memory, page * PageSize, PageSize);
            return new[] { Ack };
        }

        private int Auth0 => _memory[Auth0Page * PageSize + 3];

        private byte[] Page(int page) => _memory.Skip(page * PageSize).Take(PageSize).ToArray();
    }
}

/*
 * Wraps raw audio samples in a WAV header inside a MemoryStream and exposes the result as a
 * read-only Stream. ConverVoiceStream writes the RIFF header, a fmt chunk serialized from the
 * supplied WaveFormat, and the data chunk. It then rewinds, so Read, Seek and Position, which all
 * forward to the memory stream, start at the header. Separately, InitialStruct fills a 44-byte
 * header array with fixed 8 kHz mono 16-bit PCM values, and InitHeader writes that array's two
 * length fields. StreamToBytes copies any stream into a byte array and rewinds it.
 */
using System;
using System.IO;
using System.Text;
using NAudio.Wave;

namespace CyvaRia.StreamPlayer.Audio
{
    public class VoiceConverter : Stream
    {
        /// <summary>
        /// Reported as false, though Seek and the Position setter still move the underlying memory
        /// stream.
        /// </summary>
        public override bool CanSeek => false;//返回是否可以查找流  

        public override bool CanWrite => false;//返回该流是否支持写入  

        public override bool CanRead => true;//返回是否可以读取流  

        /// <summary>
        /// Length of the whole generated file, header included, once ConverVoiceStream has run; 0
        /// before that.
        /// </summary>
        public override long Length => this._waveStream.Length;//返回以字节为单位的流的长度  

        public override long Position
        {
            get =>
                this._waveStream.Position;//当前流中的位置可能会更改  
            set => this._waveStream.Position = value;
        }

        private readonly byte[] buff = new byte[44];//wave文件的头是44个字节，这是对于普通的只有fmt和data两个块的wav文件来说的  
        private HeaderType _objwaveHeader;//定义wavHeader类型的变量，用于保存文件头  
        /// <summary>
        /// Header bytes laid out by InitialStruct: RIFF at 0, file length at 4, WAVE at 8, fmt at
        /// 12, fmt size at 16, format at 20, channels at 22, sample rate at 24, byte rate at 28,
        /// block align at 32, bits at 34, data at 36, data length at 40.
        /// </summary>
        private byte[] _waveHeadData;
        private readonly BinaryWriter _objBinaryWriter;
        private readonly MemoryStream _waveStream;

        /// <summary>
        /// Construction
        /// </summary>
        public VoiceConverter()
        {
            this._waveStream = new MemoryStream();
            this._objBinaryWriter = new BinaryWriter(this._waveStream);
            this.InitialStruct();
        }
        /// <summary>
        /// Conver Voice Stream
        /// </summary>
        /// <param name="sampleData"></param>
        /// <param name="waveFormat"></param>
        public void ConverVoiceStream(byte[] sampleData, WaveFormat waveFormat)
        {
            this._objBinaryWriter.Write(new[] { 'R', 'I', 'F', 'F' });
            // Example: for 960 sample bytes the RIFF size field holds 996.
            int totalDatalen = 36 + sampleData.Length;
            this._objBinaryWriter.Write(totalDatalen);
            this._objBinaryWriter.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            // NAudio writes the fmt chunk's size and format fields here from waveFormat, so this
            // header describes the caller's format rather than the fixed values set in
            // InitialStruct.
            waveFormat.Serialize(this._objBinaryWriter);

            this._objBinaryWriter.Write(new[] { 'd', 'a', 't', 'a' });
            this._objBinaryWriter.Write(sampleData.Length);
            this._objBinaryWriter.Write(sampleData, 0, sampleData.Length);
            // Rewinding makes the next Read return the header first.
            this._waveStream.Position = 0;
        }
        /// <summary>
        /// 从流中读取字节块并将该数据写入给定缓冲区中  
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return this._waveStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Returns the memory stream itself rather than a copy, so reading through it moves the
        /// same position that Read uses.
        /// </summary>
        public Stream get()
        {
            return this._waveStream;
        }
        /// <summary>
        /// 清除该流的所有缓冲区，并使所有缓冲数据写入到基础设备  
        /// </summary>
        public override void Flush()
        {
            this._waveStream.Flush();
        }
        /// <summary>
        /// 设置当前流中的位置  
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return this._waveStream.Seek(offset, origin);
        }
        /// <summary>
        /// 设置当前流的长度  
        /// </summary>
        /// <param name="value"></param>
        public override void SetLength(long value)
        {
            // Content enters only through ConverVoiceStream; Write and SetLength refuse outside
            // changes.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 将字节块写入该流  
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public byte[] StreamToBytes(Stream stream)
        {
            // Allocates Length bytes, reads from the current position, then rewinds to the start
            // so the stream can be read again. Called right after ConverVoiceStream, it yields the
            // whole WAV file.
            byte[] bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, SeekOrigin.Begin);
            return bytes;
        }

        private struct HeaderType
        {
            public byte[] riff;/* "RIFF" *//* char 4个字节 */
            public uint file_len;/* 整个文件的大小 */
            public byte[] wave;/* "WAVE" *//* char 4个字节 */
            public byte[] fmt;       /* "fmt " *//* 最后一位是空格 */
            public uint NI1;       /* 过渡字节（不定） */
            public ushort format_type;/* 格式类型（Microsoft Pulse Code Modulation (PCM)  值为1） */
            public ushort Channels;   /* 通道数 */
            public uint frequency; /* 采样率 */
            public uint trans_speed; /* 传输速率 */
            public ushort dataBlock;  /* 数据区块大小, 16位说明一个采样有2个字节 */
            public ushort sample_bits;/* 采样精度，普遍的是16位 */
            public byte[] data;      /* "data" *//* 波形数据信息标识 */
            public uint wav_len;     /* 波形数据长度 */
        }

        private void InitialStruct()
        {
            this._waveHeadData = new byte[44];
            this._objwaveHeader.riff = new byte[4];
            this._objwaveHeader.wave = new byte[4];
            this._objwaveHeader.fmt = new byte[4];
            this._objwaveHeader.data = new byte[4];

            this._objwaveHeader.riff = Encoding.ASCII.GetBytes("RIFF");
            this._objwaveHeader.wave = Encoding.ASCII.GetBytes("WAVE");
            this._objwaveHeader.fmt = Encoding.ASCII.GetBytes("fmt ");
            // 16 is the size of a plain PCM fmt chunk body, and format type 1 marks PCM.
            this._objwaveHeader.NI1 = 0x10U;
            this._objwaveHeader.format_type = 0x01;
            this._objwaveHeader.Channels = 1;
            this._objwaveHeader.frequency = 8000;
            // Byte rate is 8000 samples per second times 1 channel times 2 bytes, which gives
            // 16000. Block align is 1 channel times 16 bits divided by 8, which gives 2 bytes.
            this._objwaveHeader.trans_speed = 16000;
            this._objwaveHeader.dataBlock = 0x02;
            this._objwaveHeader.sample_bits = 16;
            this._objwaveHeader.data = Encoding.ASCII.GetBytes("data");

            // The four-letter tags are copied into the header at offsets 0, 8 and 12, and later
            // 36.
            Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(this._objwaveHeader.riff), 0, 4, this._waveHeadData, 0);
            Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(this._objwaveHeader.wave), 0, 4, this._waveHeadData, 8);
            Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(this._objwaveHeader.fmt), 0, 4, this._waveHeadData, 12);

            // BitConverter uses the machine's byte order. WAV fields are little-endian, which it
            // matches on little-endian machines.
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.NI1), 0, this._waveHeadData, 16, 4);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.format_type), 0, this._waveHeadData, 20, 2);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.Channels), 0, this._waveHeadData, 22, 2);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.frequency), 0, this._waveHeadData, 24, 4);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.trans_speed), 0, this._waveHeadData, 28, 4);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.dataBlock), 0, this._waveHeadData, 32, 2);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.sample_bits), 0, this._waveHeadData, 34, 2);

            Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(this._objwaveHeader.data), 0, 4, this._waveHeadData, 36);
        }

        private bool InitHeader(int nDataLen)
        {
            // Example: for 960 data bytes, 1004 goes to offset 4 and 960 to offset 40. The method
            // always returns true.
            this._objwaveHeader.file_len = (uint)(nDataLen + 44);
            this._objwaveHeader.wav_len = (uint)nDataLen;
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.file_len), 0, this._waveHeadData, 4, 4);
            Array.Copy(BitConverter.GetBytes(this._objwaveHeader.wav_len), 0, this._waveHeadData, 40, 4);
            return true;
        }
    }
}

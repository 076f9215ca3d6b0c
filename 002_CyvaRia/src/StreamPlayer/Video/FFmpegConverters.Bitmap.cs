/*
 * Decodes one compressed packet from a managed byte array with the software codec context and
 * turns the result into a 24-bit RGB Bitmap. The array is pinned so its address can be put into
 * the shared send packet. The decoded frame is converted by the capture scaler into the capture
 * buffer, and the Bitmap is built over that buffer. On every path past pinning, the packet, the
 * frame and the pin are released in a finally block.
 */
using FFmpeg.AutoGen;

using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;

using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CyvaRia.StreamPlayer.Video
{
    public unsafe partial class FFmpegConverters : IDisposable
    {
        public unsafe bool StreamToBitmap(byte[] byteStream, ref Bitmap objBitmap, int nWidth, int nHeight)
        {
            bool bRet = false;
            try
            {
                // Without the codec, a frame to receive into or a software context, there is
                // nothing to decode, so the caller gets false and its Bitmap is left untouched.
                if (_objAVCodec == null || _pReceivedFrame == null || _pSoftCodecContext == null)
                {
                    return false;
                }

                // Pinning stops the garbage collector from moving the array while FFmpeg reads
                // from its raw address.
                GCHandle objPinObject = GCHandle.Alloc(byteStream, GCHandleType.Pinned);
                if (!objPinObject.IsAllocated)
                {
                    return false;
                }

                IntPtr pby = objPinObject.AddrOfPinnedObject();

                _pAVSendPacket->data = (byte*)pby;
                _pAVSendPacket->size = byteStream.Length;

                try
                {
                    if (ffmpeg.avcodec_send_packet(_pSoftCodecContext, _pAVSendPacket) == 0
                    && ffmpeg.avcodec_receive_frame(_pSoftCodecContext, _pReceivedFrame) == 0)
                    {
                        if (_pReceivedFrame->width > 0 && _pReceivedFrame->height > 0)
                        {
                            // The source slice height comes from the software context. The output
                            // goes to _dstData, whose planes point into
                            // _ptrDecodedBufferToCapture.
                            ffmpeg.sws_scale(_objSwsContextToCapture, _pReceivedFrame->data, _pReceivedFrame->linesize, 0, _pSoftCodecContext->height,
                                _dstData, _dstLineSize);

                            if (_pSoftCodecContext->width > 0 && _pSoftCodecContext->height > 0)
                            {
                                // GDI+ uses the capture buffer as the Bitmap's pixel memory rather
                                // than copying it, so the image changes when the next capture is
                                // scaled into that buffer.
                                objBitmap = new Bitmap(_pSoftCodecContext->width, _pSoftCodecContext->height, _dstLineSize[0], System.Drawing.Imaging.PixelFormat.Format24bppRgb,
                                    _ptrDecodedBufferToCapture);
                            }

                            // True means a frame was decoded and scaled, even when the context
                            // size check left objBitmap unchanged.
                            bRet = true;
                        }
                    }
                }
                catch (Exception objEx)
                {
                    ExceptionHelper.ExceptionParser(false, ref objEx);
                }
                finally
                {
                    try
                    {
                        // av_packet_unref resets data and size, so the packet no longer points at
                        // the array once the array is unpinned.
                        UnRefAVPacket(ref _pAVSendPacket);
                        UnRefAVFrame(ref _pReceivedFrame);

                        if (objPinObject.IsAllocated)
                        {
                            objPinObject.Free();
                        }
                    }
                    catch (Exception objEx)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objEx);
                    }
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return bRet;
        }
    }
}

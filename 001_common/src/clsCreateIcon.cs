/*
 * Builds an Icon in memory by wrapping a Bitmap's PNG encoding in a single-image ICO container.
 * FromBitmap encodes the bitmap to PNG and fills the static ICONDIR and ICONDIRENTRY fields. It
 * hands each struct to WriteMemory, which copies it through unmanaged memory into the output
 * stream as raw bytes. The PNG bytes follow the two headers, the stream is rewound, and Icon
 * parses the result. Any exception, or a negative result from WriteMemory, makes FromBitmap return
 * null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace common
{
    /// <summary>
    /// Icon作成クラス
    /// </summary>
    public class clsCreateIcon
    {   // Icon作成用構造体 --- 
        #region Icon作成用構造体

        /// <summary>
        /// Byte sizes of the packed ICONDIR (three ushorts) and ICONDIRENTRY (four bytes, two
        /// ushorts, two uints); with Pack = 1 these equal what Marshal.SizeOf reports for the
        /// structs below.
        /// </summary>
        private const int ICONDIR_SIZE = 6;
        private const int ICONDIRENTRY_SIZE = 16;

        /// <summary>
        /// Header values kept in static fields and shared by every call to FromBitmap; each call
        /// sets the fields again before writing them.
        /// </summary>
        private static ICONDIR iconDir;
        private static ICONDIRENTRY entry;

        /// <summary>
        /// ICONDIR構造体 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ICONDIR
        {
            public ushort nReserved;      // Reserved
            public ushort nType;        // Resource Type (1 for icons)
            public ushort nCount;       // How many images?
        }

        /// <summary>
        /// ICONDIRENTRY構造体
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct ICONDIRENTRY
        {
            public byte byteWidth;      // 幅
            public byte byteHeight;     // 高さ
            public byte byteColorCount; // 色数 
            public byte byteReserved;   // Reserved 
            public ushort nPlanes;      // Color Planes 
            public ushort nBitCount;    // Bits per pixel 
            public uint nBytesInRes;    // リソースのサイズ
            public uint nImageOffset;   // イメージデータへのオフセット  ( Count * 16 + 6 )
        }
        #endregion    // struct

        /// <summary>
        /// Bitmap から Iconの作成
        /// </summary>
        /// <param name="bitmapImage">Icon用Bitmapイメージ</param>
        /// <returns>Icon</returns>
        public static Icon FromBitmap(Bitmap bitmapImage)
        {
            // Catching everything here means a failed PNG encode, header write or Icon parse
            // returns null instead of throwing.
            try
            {
                // 出力メモリストリームを用意　Icon形式は ICO形式のヘッダ + PNGデータ  -----
                using (MemoryStream strIcon = new MemoryStream())
                {
                    // PNG形式用メモリストリーム
                    using (MemoryStream strPNG = new MemoryStream())
                    {
                        // PNGはArrayで一括取得出来ないので ストリームに出力し取得
                        bitmapImage.Save(strPNG, ImageFormat.Png);

                        // Icon の ヘッダ情報を作成 
                        iconDir.nReserved = 0;
                        iconDir.nType = 1;
                        // One image entry, so the image data starts right after the 6-byte
                        // directory and a single 16-byte entry.
                        iconDir.nCount = 1;

                        // コピー  
                        if (WriteMemory(strIcon, iconDir) < 0) return null;


                        // ICOFILEENTRY を書き込む 
                        entry.byteWidth = (byte)bitmapImage.Width;
                        // Width and height are stored as bytes; in the ICO format 0 stands for
                        // 256, so a 256-pixel side is written as 0 and read back as 256.
                        entry.byteHeight = (byte)bitmapImage.Height;
                        // A colour count of 0 and 32 bits per pixel describe a true-colour image
                        // with alpha, matching the PNG payload.
                        entry.byteColorCount = 0;
                        entry.byteReserved = 0;
                        entry.nPlanes = 1;
                        entry.nBitCount = (ushort)(32);
                        // The PNG length is final here because Save has already written the whole
                        // image into strPNG.
                        entry.nBytesInRes = (uint)(strPNG.Length);
                        // 6 + 16 = 22: the PNG bytes begin directly after the one directory entry,
                        // which is where the stream write below places them.
                        entry.nImageOffset = ICONDIR_SIZE + ICONDIRENTRY_SIZE;

                        // コピー  
                        if (WriteMemory(strIcon, entry) < 0) return null;

                        // Pngイメージ書き込み
                        strIcon.Write(strPNG.ToArray(), 0, (int)strPNG.Length);
                        // Rewinds so Icon reads from the header; left at the end, the stream would
                        // give Icon nothing to parse.
                        strIcon.Position = 0;
                        // get an Icon from it 
                        return new Icon(strIcon);
                    }
                }
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                return null;
            }
        }

        /// <summary>
        /// 構造体を Memory Stream に書き出しを行う
        /// </summary>
        /// <param name="ms">Memory ストリーム</param>
        /// <param name="value">書き込む構造体</param>
        /// <returns>-1:失敗  0:書き込む構造体が無い オブジェクトサイズ</returns>
        private static int WriteMemory(MemoryStream ms, object value)
        {
            try
            {
                // Marshal.SizeOf on the boxed struct follows Pack = 1, giving 6 for ICONDIR and 16
                // for ICONDIRENTRY.
                int nSize = Marshal.SizeOf(value);
                if (nSize <= 0) return 0;

                // 共有メモリに構造体コピー
                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nSize);
                // Lays the struct's fields out in the unmanaged buffer in declaration order with
                // no padding, which is the byte order the ICO header expects.
                Marshal.StructureToPtr(value, ptr, true);
                if (ptr == IntPtr.Zero) return 0;

                // メモリストリームに書き込み
                byte[] byteData = new byte[nSize];
                // Copies the unmanaged bytes into a managed array so the stream receives the
                // struct's exact binary layout.
                Marshal.Copy(ptr, byteData, 0, nSize);
                ms.Write(byteData, 0, nSize);
                byteData = null;

                // 共有メモリの解放
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);

                // Returns the number of bytes written; FromBitmap treats only a negative result as
                // failure.
                return nSize;
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                return -1;
            }
        }
    }
}

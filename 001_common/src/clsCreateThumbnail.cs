/*
 * Renders square thumbnail bitmaps with a one-pixel light grey border, either from a folder's
 * images or from an Icon. The folder overload prefers a folder.jpg in the folder; without one,
 * ThumbnailPictureType decides whether it takes the first one or the first four supported image
 * files of the top directory. For four files it lays them out in a 2x2 grid. Each file goes
 * through LoadThumbImage, which opens it, computes a size that keeps its aspect ratio within the
 * cell, and returns a scaled copy that the caller draws centred and then disposes. Both public
 * methods return null on invalid arguments or any exception.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace common
{
    /// <summary>
    /// サムネール作成クラス
    /// </summary>
    public class clsCreateThumbnail
    {
        /// <summary>
        /// サムネイルの種類
        /// </summary>
        public enum ThumbnailPictureType
        {
            /// <summary>指定なし</summary>
            None = 0,
            /// <summary>指定フォルダの最初の1件のJPGと同じ</summary>
            Picture1,
            /// <summary>指定フォルダの最初の4件のJPGと同じ</summary>
            Picture4
        }
        
        /// <summary>
        /// Default edge length in pixels for a square thumbnail.
        /// </summary>
        public const int THUMBNAIL_DEFAULT_SIZE = 72;

        /// <summary>
        /// 指定したパスに該当サムネールイメージの作成
        /// </summary>
        /// <param name="sFolderPath">指定フォルダパス</param>
        /// <param name="nImageSize">サムネール画像サイズ</param>
        /// <param name="thumbnailPictureType">サムネールの種類</param>
        /// <returns>生成したサムネールイメージ</returns>
        public static System.Drawing.Bitmap CreateThumbnail(string sFolderPath, int nImageSize, ThumbnailPictureType thumbnailPictureType)
        {
            try
            {
                // Checks run before any bitmap is created, so a null path or a size of zero or
                // less returns null at once.
                if (sFolderPath == null) return null;
                if (nImageSize <= 0) return null;

                // The folder.jpg path is built from the prepared path, while the directory scan
                // further down uses sFolderPath as passed in.
                string sTrimFolderPath = clsPrepareFolderPath.PreparePath(sFolderPath);
                char cSepalator = System.IO.Path.DirectorySeparatorChar;
                // folder.jpg takes priority over the directory scan and is used even when the
                // thumbnail type is None.
                string sIconFolderImagePath = sTrimFolderPath + cSepalator + "folder.jpg";
                using (System.Drawing.Bitmap bitmapImage = new System.Drawing.Bitmap(nImageSize, nImageSize))
                {
                    // 描画オブジェクト設定 -----
                    using (Graphics gfx = System.Drawing.Graphics.FromImage(bitmapImage))
                    {
                        // Nearest-neighbour interpolation for the drawing surface; the images
                        // drawn below are already scaled, so DrawImage places them without further
                        // resizing.
                        gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

                        // Edge length of each cell an image is fitted into; it stays the full size
                        // for folder.jpg and shrinks for the other cases.
                        int nRelatedImageSize = nImageSize;
                        Image imageTarget = null;
                        List<string> listFilePath = new List<string>();
                        // For folder.jpg the whole bitmap is the drawing area; the other cases
                        // replace it with an inset rectangle.
                        Rectangle rectTargetRect = new Rectangle(0, 0, nImageSize, nImageSize);

                        // 指定のサイズを超えている場合、指定サイズまで縮小 ----- 
                        // フォルダ専用画像が指定されている場合
                        if (File.Exists(sIconFolderImagePath))
                        {
                            listFilePath.Add(sIconFolderImagePath);
                        }
                        // フォルダ専用画像が無い場合
                        else if(thumbnailPictureType != ThumbnailPictureType.None)
                        {
                            // Leaves a 2-pixel margin on every side; for nImageSize 72 the drawing
                            // area is 68 pixels square starting at (2,2).
                            rectTargetRect = new Rectangle(2, 2, nImageSize - 4, nImageSize - 4);
                            int nMaxCount = 1;
                            if (thumbnailPictureType == ThumbnailPictureType.Picture4)
                            {
                                nMaxCount = 4;
                                // Two cells per row with a 2-pixel gap between rows: with a
                                // 68-pixel area, (68 - 2) / 2 = 33 per cell.
                                nRelatedImageSize = (rectTargetRect.Width - 2) / 2;
                            }
                            else
                            {
                                nRelatedImageSize = rectTargetRect.Width;
                            }
                            // 一番最初のファイルを登録
                            foreach (string sFilePath in Directory.GetFiles(sFolderPath, "*.*", SearchOption.TopDirectoryOnly))
                            {
                                if (File.Exists(sFilePath))
                                {
                                    // サムネールのサポートのJPG、JPEG、JPE、GIF、PNG、BMPを使う
                                    string sExtension = Path.GetExtension(sFilePath);
                                    // The extension test is case-insensitive through ToUpper, and
                                    // files with other extensions are skipped without counting
                                    // toward nMaxCount.
                                    if (sExtension.ToUpper().CompareTo(".JPG") == 0
                                        || sExtension.ToUpper().CompareTo(".JPEG") == 0
                                        || sExtension.ToUpper().CompareTo(".JPE") == 0
                                        || sExtension.ToUpper().CompareTo(".GIF") == 0
                                        || sExtension.ToUpper().CompareTo(".PNG") == 0
                                        || sExtension.ToUpper().CompareTo(".BMP") == 0)
                                    {
                                        listFilePath.Add(sFilePath);
                                        // Stops once enough files are found; when fewer files
                                        // match, the list holds fewer than nMaxCount and the
                                        // unused grid cells stay empty.
                                        if (listFilePath.Count >= nMaxCount) break;
                                    }
                                }
                            }
                        }

                        // 画像が無い場合は、nullを返す
                        if (listFilePath.Count <= 0)
                        {
                            // Reached with no folder.jpg when the type is None or no file matches;
                            // the using blocks dispose the unfinished bitmap and callers get null.
                            return null;
                        }
                        // 画像が有る場合、描画
                        else
                        {
                            for (int ii = 0; ii < listFilePath.Count; ii++)
                            {
                                // The previous image is disposed before the next one loads, so at
                                // most one loaded image is held at a time.
                                if (imageTarget != null) imageTarget.Dispose();
                                imageTarget = LoadThumbImage(listFilePath[ii], nRelatedImageSize);
                                // A file that fails to load leaves its cell blank while the
                                // remaining files are still drawn.
                                if (imageTarget != null)
                                {
                                    // Centres the scaled image in its cell: a 33x20 image in a
                                    // 33-pixel cell at (2,2) gives nLeft 2 + 0 = 2 and nTop 2 +
                                    // (33 - 20) / 2 = 8.
                                    int nLeft = rectTargetRect.X + (nRelatedImageSize - imageTarget.Width) / 2;
                                    int nTop = rectTargetRect.Y + (nRelatedImageSize - imageTarget.Height) / 2;
                                    // Index 0 is top-left, 1 top-right, 2 bottom-left and 3
                                    // bottom-right; the right column shifts by one cell width, the
                                    // bottom row by one cell height plus the 2-pixel gap. With one
                                    // image only index 0 is drawn, so no shift applies.
                                    if (ii == 1 || ii == 3) nLeft += nRelatedImageSize;
                                    if (ii == 2 || ii == 3) nTop += nRelatedImageSize + 2;
                                    gfx.DrawImage(imageTarget, nLeft, nTop);
                                }
                            }
                        }
                        // Disposes the last loaded image, which the loop leaves undisposed.
                        if (imageTarget != null)
                        {
                            imageTarget.Dispose();
                            imageTarget = null;
                        }

                        if (listFilePath != null)
                        {
                            listFilePath.Clear();
                            listFilePath = null;
                        }

                        // 枠の描画
                        using (Pen penLightGray = new Pen(Color.LightGray, 1))
                        gfx.DrawRectangle(penLightGray, 0, 0, nImageSize - 1, nImageSize - 1);
                    }
                    // A copy is returned because the using block disposes bitmapImage as soon as
                    // this method leaves it.
                    return new System.Drawing.Bitmap(bitmapImage);
                }
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                return null;
            }
        }

        /// <summary>
        /// Iconからサムネールイメージの作成
        /// </summary>
        /// <param name="iconImage">アイコンイメージ</param>
        /// <param name="nImageSize">サムネール画像サイズ</param>
        /// <param name="thumbnailPictureType">サムネールの種類</param>
        /// <returns>生成したサムネールイメージ</returns>
        public static System.Drawing.Bitmap CreateThumbnail(System.Drawing.Icon iconImage, int nImageSize, ThumbnailPictureType thumbnailPictureType)
        {
            try
            {
                // A null icon or a size of zero or less returns null before anything is drawn.
                if (iconImage == null) return null;
                if (nImageSize <= 0) return null;

                using (System.Drawing.Bitmap bitmapImage = new System.Drawing.Bitmap(nImageSize, nImageSize))
                {
                    // 描画オブジェクト設定 -----
                    using (Graphics gfx = System.Drawing.Graphics.FromImage(bitmapImage))
                    {
                        // 高画質化が設定されていると透明がうまく出来ない
                        gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

                        // The icon is drawn at its own size, not scaled, and centred: a 32x32 icon
                        // in a 72-pixel bitmap sits at (72 - 1 - 32) / 2 = 19 on both axes.
                        gfx.DrawIcon(iconImage, new Rectangle(new Point((nImageSize - 1 - iconImage.Width) / 2, (nImageSize - 1 - iconImage.Height) / 2), new Size(iconImage.Width, iconImage.Height)));

                        // 枠の描画(16x16は描画に任せる)
                        if (nImageSize > 32)
                        {
                            // The border is drawn only when the thumbnail is larger than 32
                            // pixels.
                            Pen penLightGray = new Pen(Color.LightGray, 1);
                            gfx.DrawRectangle(penLightGray, 0, 0, nImageSize - 1, nImageSize - 1);
                        }

                        // The copy is made inside both using blocks, before bitmapImage is
                        // disposed.
                        return new System.Drawing.Bitmap(bitmapImage);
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
        /// サムネールをFileStreamで取得する
        /// </summary>
        /// <param name="sThumbFilePath">サムネールファイルパス</param>
        /// <param name="nThumbSize">サムネールサイズ</param>
        /// <returns>サムネール画像</returns>
        private static System.Drawing.Image LoadThumbImage(string sThumbFilePath, int nThumbSize)
        {
            try
            {
                System.Drawing.Image objImage = null;
                using (FileStream objFileStream = System.IO.File.OpenRead(sThumbFilePath))
                {
                    // The decoded image reads from objFileStream, so the scaled copy has to be
                    // made before either using block closes.
                    using (System.Drawing.Image imageTarget = System.Drawing.Image.FromStream(objFileStream, false, false))
                    {
                        clsLogger.WriteLog(LogLevel.LOG,"LoadThumbImage " + sThumbFilePath + "  幅:" + imageTarget.Width.ToString() + "  高さ:" + imageTarget.Height.ToString());

                        int nWidth = nThumbSize;
                        int nHeight = nThumbSize;
                        // 一方の長さだけ指定サイズを満たす場合、縮尺後のサイズは指定サイズを満たさないサイズを指定する必要があるためチェックしておく
                        if (imageTarget.Width < nThumbSize || imageTarget.Height < nThumbSize)
                        {
                            // At least one side is below the target size: the side at or above it
                            // is brought down to nThumbSize and the other side scaled by the same
                            // ratio; a 100x50 image at size 72 gives ratio 0.72 and 72x36.
                            if (imageTarget.Width >= nThumbSize)
                            {
                                double dAspectRatio = (double)nThumbSize / (double)imageTarget.Width;
                                clsLogger.WriteLog(LogLevel.LOG,"アスペクト比:" + dAspectRatio.ToString());
                                nHeight = (int)(imageTarget.Height * dAspectRatio);
                            }
                            else if (imageTarget.Height >= nThumbSize)
                            {
                                double dAspectRatio = (double)nThumbSize / (double)imageTarget.Height;
                                clsLogger.WriteLog(LogLevel.LOG,"アスペクト比:" + dAspectRatio.ToString());
                                nWidth = (int)(imageTarget.Width * dAspectRatio);
                            }
                            else
                            {
                                // Both sides are smaller than the target, so the image keeps its
                                // own size and is never enlarged.
                                nWidth = imageTarget.Width;
                                nHeight = imageTarget.Height;
                            }
                        }
                        else if (imageTarget.Width > imageTarget.Height)
                        {
                            // Both sides reach the target and the image is wider than tall: the
                            // width becomes nThumbSize and the height scales, so 200x100 at 72
                            // gives ratio 0.5 and 72x36. A square image takes neither branch and
                            // ends at nThumbSize on both sides.
                            double dAspectRatio = (double)imageTarget.Height / (double)imageTarget.Width;
                            clsLogger.WriteLog(LogLevel.LOG,"アスペクト比:" + dAspectRatio.ToString());
                            nHeight = (int)(nThumbSize * dAspectRatio);
                        }
                        else if (imageTarget.Width < imageTarget.Height)
                        {
                            double dAspectRatio = (double)imageTarget.Width / (double)imageTarget.Height;
                            clsLogger.WriteLog(LogLevel.LOG,"アスペクト比:" + dAspectRatio.ToString());
                            nWidth = (int)(nThumbSize * dAspectRatio);
                        }
                        clsLogger.WriteLog(LogLevel.LOG,"縮小版  幅:" + nWidth.ToString() + "  高さ:" + nHeight.ToString());

                        // GetThumbnailImage returns a new scaled image, which stays usable after
                        // the source and stream are disposed; the abort callback always returns
                        // false.
                        objImage = imageTarget.GetThumbnailImage(nWidth, nHeight, delegate { return false; }, IntPtr.Zero);
                    }
                }
                // Null only when opening, decoding or scaling throws, through the catch blocks
                // below.
                return objImage;
            }
            catch (System.Threading.ThreadAbortException)
            {
                // 処理中のキャンセル
                return null;
            }
            catch (Exception)
            {
                StackTrace objStackTrace = new StackTrace();
                return null;
            }
        }
    }
}

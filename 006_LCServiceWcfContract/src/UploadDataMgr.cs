/*
 * Classifies files by extension and turns a list of local files into one upload batch per content
 * type. PasteUploadBatchInfo first checks every file with IsLocalValidFile, then groups the files
 * by GetTransferContentType. It returns null if any file fails the check or falls into Type_Other,
 * so only photo and video files reach a batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace LCService.Wcf.Contract
{
	public class UploadDataMgr
	{
		public static readonly string[] VideoExts = { ".3gp", ".mp4", ".mov" };
		public static readonly string[] PhotoExts = { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };

		public static TransferItemContentType GetTransferContentType(string filepath)
		{
			// Lowercasing makes the match case-insensitive: "A.JPG" gives ".jpg" and maps to
			// Type_Photo, while a name without an extension gives an empty string and ends up as
			// Type_Other.
			string extension = Path.GetExtension(filepath).ToLowerInvariant();

			if (VideoExts.Contains(extension))
			{
				return TransferItemContentType.Type_Video;
			}
			else if (PhotoExts.Contains(extension))
			{
				return TransferItemContentType.Type_Photo;
			}
			else
			{
				//否则归为文件类型
				return TransferItemContentType.Type_Other;
			}
		}

		public static BatchItemInfo PasteUploadBatchItemInfo(string filepath)
		{
			var batchitem = new BatchItemInfo()
			{
				FileName = filepath
			};

			return batchitem;
		}

		public static bool IsLocalValidFile(string szFile)
		{
			char pc = Path.GetPathRoot(szFile.Trim().Replace("\"", "")).ToUpper()[0];
			if (pc >= 'A' && pc <= 'Z')
			{
				try
				{
					var fi = new FileInfo(szFile);
					// A missing file makes Length throw, which the catch turns into false; an
					// existing but empty file also returns false.
					if (fi.Length > 0)
					{
						return true;
					}
				}
				catch (Exception)
				{
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// 检查文件列表,将每个文件按分类分组，生成多个批次
		/// </summary>
		/// <param name="files"></param>
		/// <returns>返回批次列表</returns>
		public static List<BatchInfo> PasteUploadBatchInfo(IList<string> files)
		{

			if (files.FirstOrDefault(file => { return !IsLocalValidFile(file); }) != null)
			{
				//不支持
				return null;
			}

			List<BatchInfo> batch = new List<BatchInfo>();

			//将每个文件按分类分组，生成多个批次
			var groupbyitem = from file in files
							  group file by GetTransferContentType(file);

			//如果存在文件类型，不支持。返回
			if (groupbyitem.FirstOrDefault(filegp => { return filegp.Key == TransferItemContentType.Type_Other; }) != null)
			{
				return null;
			}

			foreach (var item in groupbyitem)
			{
				var b = new BatchInfo();
				b.FileCount = item.Count();
				b.ContentType = item.Key;
				var bs = new List<BatchItemInfo>();
				foreach (var file in item.ToList())
				{
					bs.Add(PasteUploadBatchItemInfo(file));
				}

				b.Files = bs.ToArray();
				bs.Clear();
				bs = null;
				batch.Add(b);
			}

			GC.Collect();

			return batch;
		}
	}
}

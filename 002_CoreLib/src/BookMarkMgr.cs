/*
 * Keeps a short list of bookmarks in an XML file in the roaming app-data folder, where each
 * bookmark pairs a path with a ticks value. All callers share one instance through TheOnly.
 * IniBookMark must complete first: it creates or loads the document. Until then, every other
 * method does nothing or returns 0. The add, remove and clear methods edit the in-memory document
 * under one lock and then write it back to the same file.
 */
using Windows.Storage;
using Windows.Data.Xml.Dom;
using System.Linq;
using System;

namespace CoreLib
{
	public class BookMarkMgr
	{
		/// <summary>
		/// Created once when the type initializes, so every caller shares one document, one file
		/// handle and one lock.
		/// </summary>
		private static readonly BookMarkMgr _theOneandOnly = new BookMarkMgr();
		public static BookMarkMgr TheOnly { get { return _theOneandOnly; } }

		private const string bookMarkFileName = "BookMarkConfig.xml";
		/// <summary>
		/// Used only to test whether the file exists and to open it; a new file is created by name
		/// in the roaming folder instead.
		/// </summary>
		private string bookMarkFilePath = String.Format("{0}\\{1}", ApplicationData.Current.RoamingFolder.Path, bookMarkFileName);
		private object bookMarkLock = new object();
		private StorageFile file = null;
		/// <summary>
		/// Stays null until IniBookMark finishes; the other methods check for null and skip their
		/// work while it is.
		/// </summary>
		private XmlDocument docNav;

		/// <summary>
		/// On first run it creates the file and saves an empty BookMarks root. On later runs it
		/// loads the saved document. Any exception is swallowed and leaves docNav null, so
		/// bookmarks stay off.
		/// </summary>
		public async void IniBookMark()
		{
 			try
			{
				bool res = await Utils.FileIsExist(bookMarkFilePath);
				if (!res)
				{
					var tempFile = file;
					tempFile = await ApplicationData.Current.RoamingFolder.CreateFileAsync(bookMarkFileName);
					file = tempFile;
					docNav = new XmlDocument();
					var processingInstruction = docNav.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
					docNav.AppendChild(processingInstruction);
					IXmlNode bookMarks = docNav.CreateElement("BookMarks");
					docNav.AppendChild(bookMarks);
					docNav.SaveToFileAsync(file);
				}
				else
				{
					var tempFile = file;
					tempFile = await StorageFile.GetFileFromPathAsync(bookMarkFilePath);
					file = tempFile;
					//Load config file
					var tempDocNav = docNav;
					tempDocNav = await XmlDocument.LoadFromFileAsync(file);
					docNav = tempDocNav;
				}
			}
			catch (Exception)
			{
			}  
		}

		public void AddOneBookMark(string path, long ticks)
		{
			lock (bookMarkLock)
			{
				if (docNav != null)
				{
					try
					{
						// Each entry is a BookMark element under the BookMarks root, with Path and
						// Ticks children. A matching path gets its Ticks updated in place instead
						// of a second entry.
						IXmlNode xmlNode = docNav.SelectSingleNode("BookMarks");
						var list = xmlNode.SelectNodes("BookMark");

						bool isExist = false;
						foreach (IXmlNode item in list)
						{
							if (item.SelectSingleNode("Path").InnerText == path)
							{
								isExist = true;
								item.SelectSingleNode("Ticks").InnerText = Convert.ToString(ticks);
								break;
							}
						}

						if (isExist)
						{
							return;
						}

						// Caps the list at five. When five entries already exist, the first one in
						// document order is removed before the new one is appended. New entries
						// always go last, so that is the earliest added, and the count stays at
						// five.
						if (list.Count >= 5)
						{
							xmlNode.RemoveChild(list.First());
						}

						XmlElement node = docNav.CreateElement("BookMark");
						xmlNode.AppendChild(node);
						XmlElement path_element = docNav.CreateElement("Path");
						path_element.InnerText = path;
						XmlElement ticks_element = docNav.CreateElement("Ticks");
						ticks_element.InnerText = Convert.ToString(ticks);
						node.AppendChild(path_element);
						node.AppendChild(ticks_element);

						return;
					}
					catch (Exception)
					{
						return;
					}
					finally
					{
						// Runs on every exit from the try, including the early return after an
						// update and after a caught exception, so each call writes the document
						// back.
						docNav.SaveToFileAsync(file);
					} 
				}
			}
		}

		public void RemoveOneBookMark(string path)
		{
			lock (bookMarkLock)
			{
				if (docNav != null)
				{
					try
					{
						IXmlNode xmlNode = docNav.SelectSingleNode("BookMarks");
						var list = xmlNode.SelectNodes("BookMark");

						// Stops at the first match, so at most one entry is removed per call.
						foreach (IXmlNode item in list)
						{
							if (item.SelectSingleNode("Path").InnerText == path)
							{
								xmlNode.RemoveChild(item);
								break;
							}
						}
						return;
					}
					catch (Exception)
					{
						return;
					}
					finally
					{
						docNav.SaveToFileAsync(file);
					} 
				}
			}
		}

		public void ClearBookMarks()
		{
			lock (bookMarkLock)
			{
				if (docNav != null)
				{
					try
					{
						IXmlNode xmlNode = docNav.SelectSingleNode("BookMarks");
						var list = xmlNode.SelectNodes("BookMark");

						foreach (IXmlNode item in list)
						{
							xmlNode.RemoveChild(item);
						} 
					}
					catch (Exception)
					{
						return;
					}
					finally
					{
						docNav.SaveToFileAsync(file);
					}
				}
			}
		}


		public int GetBookMarkTicks(string path)
		{
			if (docNav != null)
			{
				try
				{
					IXmlNode xmlNode = docNav.SelectSingleNode("BookMarks");
					var list = xmlNode.SelectNodes("BookMark");

					foreach (IXmlNode item in list)
					{
						if (item.SelectSingleNode("Path").InnerText == path)
						{
							// The stored long is divided by 10000 and cast to int; for example,
							// 50000000 becomes 5000. A missing path, a null document or any parse
							// error all return 0, the same as a stored value below 10000.
							return (int)(Convert.ToInt64(item.SelectSingleNode("Ticks").InnerText) / 10000);
						}
					} 
				}
				catch (Exception)
				{
				}
			}

			return 0;
		}

	}
}

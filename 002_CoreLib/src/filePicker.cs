/*
 * Shows the system file picker and returns the files the user chose, or null on failure or
 * cancellation. The picker and its cancellation source are kept in static fields while a pick is
 * in progress. This lets checkFilePickerOpen cancel that pick from elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Storage;
using Windows.Storage.Pickers;
using System.Resources;
using Windows.UI.Xaml.Controls;
using Windows.Media.SpeechSynthesis;
using Windows.Storage.Search;
using System.Threading;
using CoreLib.Common;

namespace CoreLib
{
	public class FilePicker
	{
		/// <summary>
		/// Both fields are set while a pick is awaited and reset to null once it returns.
		/// checkFilePickerOpen tests them to tell whether a pick is pending.
		/// </summary>
		public static FileOpenPicker openPicker = null;
		public static CancellationTokenSource cts = null;

		public static async Task<IReadOnlyList<StorageFile>> FileopenPicker(playType pt)
		{
			openPicker = new FileOpenPicker();
			openPicker.ViewMode = PickerViewMode.List;
			openPicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
			try
			{
				// Each media case picks its library as the start folder and adds the extensions
				// from the matching Constant list. The all case adds the wildcard and keeps the
				// Documents start folder.
				switch (pt)
				{
					case playType.video:
						openPicker.SuggestedStartLocation = PickerLocationId.VideosLibrary;
						foreach (var s in Constant.addVidExt)
						{
							openPicker.FileTypeFilter.Add(s);
						}

						break;
					case playType.music:
						openPicker.SuggestedStartLocation = PickerLocationId.MusicLibrary;
						foreach (var s in Constant.addAudExt)
						{
							openPicker.FileTypeFilter.Add(s);
						}

						break;
					case playType.photo:
						openPicker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
						foreach (var s in Constant.addImgExt)
						{
							openPicker.FileTypeFilter.Add(s);
						}

						break;
					case playType.all:
						openPicker.FileTypeFilter.Add("*");
						break;
					case playType.doc:
						openPicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
						foreach (var s in Constant.addDocExt)
						{
							openPicker.FileTypeFilter.Add(s);
						}

						break;
				}

				cts = new CancellationTokenSource();
				// Wrapping the operation with AsTask and the token makes cancellation throw here.
				// That lands in the catch, which logs the message and returns null. If the user
				// simply dismisses the picker, the result is an empty list rather than null.
				var storageFiles = await openPicker.PickMultipleFilesAsync().AsTask(cts.Token);
				cts.Dispose();
				cts = null;

				openPicker = null;
				return storageFiles;
			}
			catch (Exception ex)
			{
				EventLogger.Log("FilePicker class FileopenPicker function got an exception = " + ex.Message);
			}
			return null;
		}

		public static void checkFilePickerOpen()
		{
			// Acts only while a pick is pending. It cancels the awaited task and clears both
			// fields itself, because the cancelled call leaves through its catch without resetting
			// them.
			if (openPicker != null && cts != null)
			{
				cts.Cancel();
				cts.Dispose();
				cts = null;
				openPicker = null;
			}
		}

		public static async Task<StorageFile>  OpenSingleFile(string commitString, string ext)
		{
			
			// Single-file variant with the caller's button text, one extension filter and the
			// computer folder as start. A cancellation or any other exception returns null without
			// logging.
			openPicker = new FileOpenPicker();
			openPicker.CommitButtonText = commitString;
			openPicker.ViewMode = PickerViewMode.List;
			openPicker.SuggestedStartLocation = PickerLocationId.ComputerFolder;
			openPicker.FileTypeFilter.Add(ext);
			try
			{
				cts = new CancellationTokenSource();
				var file = await openPicker.PickSingleFileAsync().AsTask(cts.Token);
				cts.Dispose();
				cts = null;
				openPicker = null;
			return file;
			}
			catch
			{
				;
			}
			return null;
		}
	}
}

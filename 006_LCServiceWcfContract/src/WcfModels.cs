/*
 * Data contracts for file-transfer batches and their items, built on a base class that raises
 * PropertyChanged and compares objects property by property. BatchInfo also runs a background
 * inactivity monitor. StartBatchMonitor queues a thread-pool loop that waits on an AutoResetEvent,
 * and each assignment to UpdateTime signals that event, which restarts the 15-minute wait.
 * StopBatchMonitor ends the loop; if no update arrives within the timeout, TimeOut is raised once
 * and the loop exits.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
namespace LCService.Wcf.Contract
{
	[DataContract]
	public class NotifyPropertyModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// 比较item的各个属性和本对象是否相同
		/// </summary>
		/// <param name="item">被比较对象</param>
		/// <returns>相同为true, 否则为false</returns>
		public bool EqualsWith(object item)
		{
			if (item == null)
			{
				return false;
			}

			// Uses the runtime type's public properties, so a derived class compares all of its
			// own members. Object.Equals compares arrays such as BatchInfo.Files by reference, so
			// they match only when they are the same array.
			var properties = GetType().GetProperties();

			foreach (var p in properties)
			{
				if (!Object.Equals(p.GetValue(this), p.GetValue(item)))
				{
					return false;
				}
			}

			return true;
		}
	}

	[DataContract]
	public class BatchItemInfo : NotifyPropertyModel
	{
		/// <summary>
		/// 批次标识符
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false, Name = "batch_token")]
		public string BatchToken { get; set; }

		[DataMember(EmitDefaultValue = true, IsRequired = false, Name = "file_type")]
		public TransferItemContentType FileType { get; set; }

		[DataMember(Name = "file_name")]
		public string FileName { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false, Name = "file_size")]
		public long FileSize { get; set; }

		/// <summary>
		/// Hashes the token and file name joined into one string, with a null part counting as
		/// empty. The static overload gives the same value for the same pair without needing an
		/// instance.
		/// </summary>
		public override int GetHashCode()
		{
			return (BatchToken + FileName).GetHashCode();
		}

		public static int GetHashCode(string token, string fileName)
		{
			return (token + fileName).GetHashCode();
		}

		/// <summary>
		/// 文件进度 0.00 - 1.00
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public double ProgressValue { set; get; }

		/// <summary>
		/// 已收取该文件的长度,单位byte，大于等于0上限为FileSize
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public long FinishedSize { set; get; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public TransferStage Stage { set; get; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public UploadErrorCode? UploadError { set; get; }
	}

	[DataContract]
	public class ErrorDetail
	{
		[DataMember(Name = "status_code")]
		public DownloadErrorCode StatusCode { set; get; }

		[DataMember(Name = "status_description")]
		public string StatusDescription { set; get; }		
	}

	[DataContract]
	public class BatchInfo : NotifyPropertyModel
	{
		public string _tokenFromServer = string.Empty;

		public TransferStage _Stage;

		[DataMember(Name = "batch_content_type")]
		public TransferItemContentType ContentType { get; set; }

		[DataMember(Name = "file_count")]
		public int FileCount { get; set; }

		[DataMember(Name = "files")]
		public BatchItemInfo[] Files { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public TransferType BatchType { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string SavePath { get; set; }

		/// <summary>
		/// 批次标识符
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string BatchToken { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string AddTime { get; set; }

		DateTime _updateTime;
		public DateTime UpdateTime
		{
			get { return _updateTime; }
			// Each assignment wakes the waiting monitor loop, which then starts a fresh timeout
			// wait unless the transfer is finished.
			set
			{
				_updateTime = value;
				if (_ev != null)
				{
					_ev.Set();
				}
			}
		}

		private AutoResetEvent _ev = new AutoResetEvent(false);
		private TimeSpan BatchTimeOut = new TimeSpan(0, 15, 0);

		bool _transferFinished;
		public event BatchTimeOut TimeOut;

		public void StartBatchMonitor()
		{
			_transferFinished = false;
			// DataContractSerializer skips field initializers, and a finished monitor sets _ev to
			// null, so the event and the timeout are rebuilt here when missing.
			if (_ev == null)
			{
				_ev = new AutoResetEvent(false);
				BatchTimeOut = new TimeSpan(0, 15, 0);
			}
			ThreadPool.QueueUserWorkItem(p =>
			{
				if (_ev != null)
				{
					using (_ev)
					{
						do
						{
							// WaitOne returns false only when the full timeout passes with no
							// signal, and that is the only path that raises TimeOut.
							if (!_ev.WaitOne(BatchTimeOut))
							{
								if (TimeOut != null)
								{
									TimeOut(this);
								}
								break;
							}
						}
						while (!_transferFinished);
					}

					// Cleared after the using block disposes the event, so a later
					// StartBatchMonitor creates a new one.
					_ev = null;
				}
			});
		}

		public void StopBatchMonitor()
		{
			// The flag is set before signalling so the woken loop sees it and exits instead of
			// waiting again.
			_transferFinished = true;
			if (_ev != null)
			{
				_ev.Set();
			}
		}

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public TransferStage Stage { set; get; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string OpendFiles { set; get; }
	}

	/// <summary>
	/// 手机版本信息
	/// </summary>
	[DataContract]
	public class VersionInfo
	{
		/// <summary>
		/// 手机上界面显示的Major文字
		/// </summary>
		[DataMember(Name = "version_code")]
		public string VersionCode { get; set; }

		/// <summary>
		/// 手机上界面显示的描述1
		/// </summary>
		[DataMember(Name = "version_description")]
		public string VersionDescription { set; get; }
	}
}

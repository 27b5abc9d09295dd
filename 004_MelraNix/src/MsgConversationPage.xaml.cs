/*
 * Shows one SMS conversation and sends messages in it. ConversationTemplateSelector picks the
 * received or sent item template from each message's IsInMessage flag. The page is built with a
 * message group and an optional contact, and it subscribes to two SMSMgr.TheOnly events that
 * Unloaded removes. On Loaded it binds the group, loads its messages, and then listens for
 * DataContext changes and item additions. When a contact is given, group-load events look up the
 * matching group and replace the DataContext, which goes through DataContextChanged back into
 * RefreshViewData. Sends go through BeginSendMessage, and a resent message is kept in a static
 * field until the sent echo lets it be removed.
 */
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraNix
{
	public class ConversationTemplateSelector : DataTemplateSelector
	{
		public DataTemplate RecerivedMsgItemTemplate { get; set; }
		public DataTemplate SentMsgItemTemplate { get; set; }

		/// <summary>
		/// Items that are not SMSMessage instances fall through to the base selector.
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			SMSMessage msg = item as SMSMessage;
			if (null != msg)
			{
				if (msg.IsInMessage)
				{
					return RecerivedMsgItemTemplate;
				}
				else
				{
					return SentMsgItemTemplate;
				}
			}

			// Fall-forward - if no item, return default Template
			return base.SelectTemplate(item, container);
		}
	}

	/// <summary>
	/// MsgConversationPage.xaml 的交互逻辑
	/// </summary>
	public partial class MsgConversationPage : Page
	{
		private SMSMessageGroup curDisPlayGroup;
		private CoreLib.ContactItem contact;

		/// <summary>
		/// This field is static, so it is shared by every instance of the page. It holds a message
		/// chosen for resend whose UniqueId is 0.
		/// </summary>
		private static SMSMessage LastResentMsg = null;

		/// <summary>
		/// Set by RefreshViewData to the id of the group being loaded.
		/// </summary>
		public static long CurDisPlayGrpUniqueId = 0;

		public MsgConversationPage(SMSMessageGroup MsgGroup, CoreLib.ContactItem citem)
		{
			InitializeComponent();
			curDisPlayGroup = MsgGroup;
			contact = citem;
			InitCtrlText();
			this.Loaded += MsgConversationPage_Loaded;
			this.Unloaded += MsgConversationPage_Unloaded;
			SMSMgr.TheOnly.SentMsgAdded += MessagesUpdateAfterSent;
			SMSMgr.TheOnly.GotPartMessageGroups += TheOnly_GotPartMessageGroups;
		}

		/// <summary>
		/// Removes the pending resent copy only when all four checks pass: a resend is pending, the
		/// echo has a body, the shown group still holds that copy, and both address and body match.
		/// For example, after resending "hi" to X, an echo (X, "hi") removes it and clears the
		/// field, while an echo to Y leaves it pending.
		/// </summary>
		public void MessagesUpdateAfterSent(DlnaSMSMessageRT MsgSent)
		{
			if (null == LastResentMsg)
			{
				return;
			}

			if (String.IsNullOrEmpty(MsgSent.Body))
			{
				return;
			}

			if (!curDisPlayGroup.Messages.Contains(LastResentMsg))
			{
				return;
			}

			if (LastResentMsg.Address == MsgSent.Address &&
				LastResentMsg.Content == MsgSent.Body)
			{
				curDisPlayGroup.Messages.Remove(LastResentMsg);
				LastResentMsg = null;
			}
		}

		/// <summary>
		/// Acts only while a contact is still set. If the group is fully loaded, the contact is
		/// cleared so later events are ignored, and the page refreshes when no real group or only a
		/// negative-id group exists. If it is only partly loaded, a null group is skipped, and a
		/// positive id counts as found, so the contact is cleared. In both cases the DataContext
		/// moves to the group that was found.
		/// </summary>
		private void TheOnly_GotPartMessageGroups(bool IsLoaded)
		{
			if (null != contact)
			{
				SMSMessageGroup realGroup = SMSMgr.TheOnly.NewMessageGroup(contact);
				if (realGroup == curDisPlayGroup)
				{
					return;
				}

				if (IsLoaded)
				{
					contact = null;

					if (null == realGroup || (realGroup.UniqueId < 0))
					{
						this.RefreshViewData();
					}
				}
				else
				{
					if (null == realGroup)
					{
						return;
					}

					if (realGroup.UniqueId > 0)
					{
						contact = null;
					}
				}

				this.DataContext = realGroup;
			}
		}

		private void MsgConversationPage_Unloaded(object sender, RoutedEventArgs e)
		{
			SMSMgr.TheOnly.SentMsgAdded -= MessagesUpdateAfterSent;
			SMSMgr.TheOnly.GotPartMessageGroups -= TheOnly_GotPartMessageGroups;
			this.LvMessages.ItemContainerGenerator.ItemsChanged -= ItemContainerGenerator_ItemsChanged;
		}

		private void InitCtrlText()
		{
			this.btnSendMsg.Content = MainWindow.GetResourceString("Send");
		}

		private void MsgConversationPage_Loaded(object sender, RoutedEventArgs e)
		{
			//添加分类的Observablels到ListView.DataContext
			this.DataContext = curDisPlayGroup;

			RefreshViewData();
			// Subscribed after the first assignment and refresh, so binding the initial group does
			// not trigger a second refresh.
			this.DataContextChanged += MsgConversationPage_DataContextChanged;
			this.LvMessages.ItemContainerGenerator.ItemsChanged += ItemContainerGenerator_ItemsChanged;
		}

		private void ItemContainerGenerator_ItemsChanged(object sender, System.Windows.Controls.Primitives.ItemsChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				ScrollToLastMsg();
			}
		}

		/// <summary>
		/// Clears the display flag of the group being left before taking the new DataContext as the
		/// current group.
		/// </summary>
		private void MsgConversationPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (curDisPlayGroup == e.NewValue)
			{
				return;
			}

			if (null != curDisPlayGroup)
			{
				curDisPlayGroup.bCurDisplay = false;
			}

			curDisPlayGroup = e.NewValue as SMSMessageGroup;
			this.RefreshViewData();
		}

		/// <summary>
		/// Skipped completely when paired with iOS. A negative id together with a contact means a
		/// new conversation that is still being composed, so nothing is loaded and the loading grid
		/// stays shown.
		/// </summary>
		private async void RefreshViewData()
		{
			if (MainWindow.IsPairedWithIOS.Value)
			{
				return;
			}

			this.gdLoading.Visibility = Visibility.Visible;
			if (curDisPlayGroup.UniqueId < 0 && null != contact)  //准备发送短信的UI界面
			{
				return;
			}

			CurDisPlayGrpUniqueId = curDisPlayGroup.UniqueId;

			var curData = curDisPlayGroup;
			if (curData != null)
			{
				curData.bCurDisplay = true;
				curData.UnreadMessageCount = 0;
				// Marks the group as displayed and read before asking the service whether the
				// conversation exists. An empty address or any exception removes the group from
				// the manager's list.
				curData.SetUnreadMessagesAsReadAsync();

				bool IsExist = false;
				var service = WcfController.SharedInstance.GetServiceInterface();
				try
				{
					var ConversationById = await service.GetConversationById(curDisPlayGroup.UniqueId);
					if (!String.IsNullOrEmpty(ConversationById.Address))
					{
						IsExist = true;
					}
				}
				catch (Exception)
				{
				}

				if (!IsExist && SMSMgr.TheOnly.MessageGroups.Contains(curDisPlayGroup))
				{
					SMSMgr.TheOnly.MessageGroups.Remove(curDisPlayGroup);
				}

				var readRetinCount = await curData.GetMessagesAsync(0, 0, curData.IsMessagesDirty);
				// curData is the group from before the awaits. When DataContextChanged has
				// switched groups in the meantime, this stale result is dropped.
				if ((readRetinCount == null) || (curData != curDisPlayGroup))
				{
					return;
				}

				this.ReadFinally(curDisPlayGroup.Messages.Count(), readRetinCount.Value == true);

				// IsMessagesDirty was already passed to GetMessagesAsync. After that the manager
				// refreshes the group and the flag is cleared.
				if (curData.IsMessagesDirty)
				{
					SMSMgr.TheOnly.FreshMessageGroupDataAsync(curData);
					curData.IsMessagesDirty = false;
				}
				ScrollToLastMsg();
				if (curData.UniqueId != -1)
				{
					SMSMgr.TheOnly.RemoveAllInvalidGroup();
				}
			}
		}

		/// <summary>
		/// Ignores both arguments. It only hides the loading grid and moves focus to the input box.
		/// </summary>
		protected void ReadFinally(int count, bool ret)
		{
			this.gdLoading.Visibility = Visibility.Hidden;
			this.tbNewMsg.Focus();
		}

		private async void AvoidRepeatEvent(UIElement control)
		{
			try
			{
				control.IsHitTestVisible = false;
				await System.Threading.Tasks.Task.Delay(500);
			}
			catch (Exception)
			{
			}
			finally
			{
				control.IsHitTestVisible = true;
			}
		}

		private void lvItem_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				FrameworkElement fe = sender as FrameworkElement;
				if (null == fe)
				{
					return;
				}

				// Blocks the ListView that contains the clicked item for 500 ms.
				AvoidRepeatEvent(Utils.GetAncestor(fe.TemplatedParent, typeof(ListView)));
			}
			catch (Exception ext)
			{
				System.Diagnostics.Trace.WriteLine("MelraNix MsgConversationPage lvItem_Click get an exception-->" + ext.Message + "-->" + ext.StackTrace);
			}
		}

		private void lvItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
		}

		#region 短信部分

		#region Resend button
		/// <summary>
		/// Checks in order: SIM support, the sending button, then user confirmation. Only a message
		/// with UniqueId 0 is recorded in LastResentMsg, so that MessagesUpdateAfterSent can later
		/// drop the old copy.
		/// </summary>
		private void btnWarning_Click(object sender, RoutedEventArgs e)
		{
			if (Utils.IsSupportCellar() == false)
			{
				MessageDilaog.ShowDialogEx(MessageWindow.MessageWnd, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
				return;
			}

			Button btn = sender as Button;
			if (null == btn)
			{
				return;
			}

			bool? res = OkCancelDialog.ShowDialogEx(MessageWindow.MessageWnd, MainWindow.GetResourceString("Resend"),
					MainWindow.GetResourceString("DoWantResendMsg"));
			if (res == true)
			{
				SMSMessage msg = btn.DataContext as SMSMessage;
				if (0 == msg.UniqueId)
				{
					LastResentMsg = msg;
				}
				if (null == msg)
				{
					return;
				}
				BeginSendMessage(btn, msg.Content);
			}
		}
		#endregion Resend button

		#region Input textbox, and send button
		private void tbNewMsg_KeyDown(object sender, KeyEventArgs e)
		{
			// Return and OemEnlw both send. Marking the key as handled stops further processing of
			// it.
			if ((e.Key == Key.Return) ||
				(e.Key == Key.OemEnlw))
			{
				this.btnSendMsg_Click(this.btnSendMsg, null);
				e.Handled = true;
			}
		}

		private void tbNewMsg_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any text, whitespace included, enables the button. btnSendMsg_Click then rejects
			// text that is only whitespace.
			this.btnSendMsg.IsEnabled = !string.IsNullOrEmpty(this.tbNewMsg.Text);
		}

		private void btnSendMsg_Click(object sender, RoutedEventArgs e)
		{
			if (Utils.IsSupportCellar() == false)
			{
				MessageDilaog.ShowDialogEx(MessageWindow.MessageWnd, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
				return;
			}

			if (string.IsNullOrWhiteSpace(this.tbNewMsg.Text))
			{
				return;
			}

			this.BeginSendMessage(this.btnSendMsg, this.tbNewMsg.Text);

			// BeginSendMessage is async void and already holds the text, so clearing the box here
			// does not affect the send.
			this.tbNewMsg.Text = "";
		}
		#endregion Input textbox
		#endregion 短信部分

		#region 公共部分

		#region Common
		public void ScrollToLastMsg()
		{
			if (this.LvMessages.Items.Count > 0)
			{
				this.LvMessages.ScrollIntoView(this.LvMessages.Items[this.LvMessages.Items.Count - 1]);
			}
		}
		#endregion Common

		#region Send message
		/// <summary>
		/// Disables the button while sending. Groups with id -1 are sent as a group, and the window
		/// title is updated only if this page is still the frame's content. Other groups are sent
		/// by phone number, and the returned bool is not used. Afterwards the group moves to the
		/// top of the list and the view scrolls to the newest message.
		/// </summary>
		private async void BeginSendMessage(Button btn, string msgContent)
		{
			btn.IsEnabled = false;
			if (MainWindow.IsPairedWithIOS.Value)
			{
				IOSMessageSendingDlg.ShowDialogEx(MessageWindow.MessageWnd, this.curDisPlayGroup, msgContent);
				return;
			}
			else
			{
				if (this.curDisPlayGroup.UniqueId == -1)
				{
					await SMSMgr.TheOnly.SendMessageByGroupAsync(this.curDisPlayGroup, msgContent);
					if (MessageWindow.MessageWnd.frame.Content as MsgConversationPage == this)
					{
						MessageWindow.MessageWnd.UpdateConvesationName(this.curDisPlayGroup.ConversationName);
					}
				}
				else
				{
					await this.SendMessage(this.curDisPlayGroup.MessagerPhoneNumber, msgContent, this.curDisPlayGroup);
				}
			}
			SMSMgr.TheOnly.ChangeMessageGroupOrderToFirst(this.curDisPlayGroup);
			this.ScrollToLastMsg();
			btn.IsEnabled = true;
		}

		/// <summary>
		/// An empty number returns false without calling the manager, and any exception from the
		/// send is turned into false.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> SendMessage(string strNumber, string SendContent, SMSMessageGroup grp)
		{
			if (String.IsNullOrEmpty(strNumber))
			{
				return false;
			}

			try
			{
				return await SMSMgr.TheOnly.SendMessageByPhoneNumberAsync(strNumber, SendContent, grp);
			}
			catch
			{
				return false;
			}
		}

		#endregion Send message
		#endregion 公共部分
	}
}

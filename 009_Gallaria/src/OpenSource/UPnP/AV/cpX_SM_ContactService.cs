using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using OpenSource.UPnP;
using OpenSource.Utilities;

namespace OpenSource.UPnP.AV
{
	/// <summary>
	/// UPnP Service
	/// <para>UPnP ServiceName "X_SM_ContactService"</para>
	/// <para>UPnP ServiceShortName "X_SM_ContactService"</para>
	/// <para>UPnP ServiceId "X_SM_ContactService"</para>
	/// <para>UPnP ServiceType "urn:schemas-upnp-org:service:X_SM_ContactService:"</para>
	/// </summary>
	public class CpX_SM_ContactService
	{
		/// <summary>
		/// The bound UPnP service. Every invoke, state-variable read and action lookup in this
		/// class goes through this reference, so it must be set before any other member is used.
		/// </summary>
		internal UPnPService _S;

		/// <summary>
		/// Gets the underlying UPnPService object. (This is used internally)
		/// </summary>
		/// <returns>UPnPService object.</returns>
		public UPnPService GetUPnPService()
		{
			// Hands out the same instance this wrapper invokes through, not a copy. Subscribing or
			// invoking on it directly bypasses the sinks and WeakEvents of this wrapper.
			return(_S);
		}

		/// <summary>
		/// Gets the associated Service Version Value
		/// </summary>
		public double VERSION
		{
			get
			{
				// The version string of the bound service is parsed with the current culture's
				// number format on every read. A string that does not parse as a double makes this
				// getter throw.
				return(double.Parse(_S.Version));
			}
		}


		/// <summary>
		/// UPnP Service Type
		/// </summary>
		public static string SERVICE_NAME = "urn:schemas-upnp-org:service:X_SM_ContactService:";

		/// <summary>
		/// Delegate Sink to receive subscription confirmations
		/// </summary>
		/// <param name="sender">The CpX_SM_ContactService instance associated with this subscription</param>
		/// <param name="Success">Flag to indicate subscription results</param>
		public delegate void SubscribeHandler(CpX_SM_ContactService sender, bool Success);
		/// <summary>
		/// Event that is fired when a subscription confirmation message is received
		/// </summary>
		public event SubscribeHandler OnSubscribe;

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="AddContact">AddContact</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="Contact">.</param>
		/// <param name="Result">.</param>
		/// <param name="NumberReturned">.</param>
		/// <param name="TotalMatches">.</param>
		/// <param name="Position">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_AddContact(
				CpX_SM_ContactService sender,
			string Contact,
			string Result,
			uint NumberReturned,
			uint TotalMatches,
			uint Position,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// AddContact invocation sink setter. See <see cref="Delegate_OnResult_AddContact">Delegate_OnResult_AddContact</see> and <see cref="CpX_SM_ContactService.AddContact">AddContact</see>.
		/// This function, allows you to post AddContact invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_AddContact OnResult_AddContact
		{
			// Registration goes to the WeakEvent behind this event rather than to a plain
			// multicast delegate. Every async sink below fires through that WeakEvent when no
			// per-call callback is given.
			add
			{
				// The handler is stored by the WeakEvent. It fires only for invocations whose
				// per-call callback was null.
				OnResult_AddContact_Event.Register(value);
			}
			remove
			{
				// To detach, pass the same delegate that was registered.
				OnResult_AddContact_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_AddContact. Sink_AddContact and Error_Sink_AddContact fire it only when
		/// the per-call callback slot is null.
		/// </summary>
		private WeakEvent OnResult_AddContact_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="AddGroup">AddGroup</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="GroupName">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_AddGroup(
				CpX_SM_ContactService sender,
			string GroupName,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// AddGroup invocation sink setter. See <see cref="Delegate_OnResult_AddGroup">Delegate_OnResult_AddGroup</see> and <see cref="CpX_SM_ContactService.AddGroup">AddGroup</see>.
		/// This function, allows you to post AddGroup invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_AddGroup OnResult_AddGroup
		{
			add
			{
				OnResult_AddGroup_Event.Register(value);
			}
			remove
			{
				OnResult_AddGroup_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_AddGroup. The AddGroup sinks fire it only when no per-call callback was
		/// passed.
		/// </summary>
		private WeakEvent OnResult_AddGroup_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="DeleteContact">DeleteContact</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="ContactLookupKey">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_DeleteContact(
				CpX_SM_ContactService sender,
			string ContactLookupKey,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// DeleteContact invocation sink setter. See <see cref="Delegate_OnResult_DeleteContact">Delegate_OnResult_DeleteContact</see> and <see cref="CpX_SM_ContactService.DeleteContact">DeleteContact</see>.
		/// This function, allows you to post DeleteContact invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_DeleteContact OnResult_DeleteContact
		{
			add
			{
				OnResult_DeleteContact_Event.Register(value);
			}
			remove
			{
				OnResult_DeleteContact_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_DeleteContact. The DeleteContact sinks fire it only when no per-call
		/// callback was passed.
		/// </summary>
		private WeakEvent OnResult_DeleteContact_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="DeleteContacts">DeleteContacts</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="ContactLookupKeys">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_DeleteContacts(
				CpX_SM_ContactService sender,
			string ContactLookupKeys,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// DeleteContacts invocation sink setter. See <see cref="Delegate_OnResult_DeleteContacts">Delegate_OnResult_DeleteContacts</see> and <see cref="CpX_SM_ContactService.DeleteContacts">DeleteContacts</see>.
		/// This function, allows you to post DeleteContacts invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_DeleteContacts OnResult_DeleteContacts
		{
			add
			{
				OnResult_DeleteContacts_Event.Register(value);
			}
			remove
			{
				OnResult_DeleteContacts_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_DeleteContacts. The DeleteContacts sinks fire it only when no per-call
		/// callback was passed.
		/// </summary>
		private WeakEvent OnResult_DeleteContacts_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="DeleteGroup">DeleteGroup</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="GroupId">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_DeleteGroup(
				CpX_SM_ContactService sender,
			uint GroupId,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// DeleteGroup invocation sink setter. See <see cref="Delegate_OnResult_DeleteGroup">Delegate_OnResult_DeleteGroup</see> and <see cref="CpX_SM_ContactService.DeleteGroup">DeleteGroup</see>.
		/// This function, allows you to post DeleteGroup invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_DeleteGroup OnResult_DeleteGroup
		{
			add
			{
				OnResult_DeleteGroup_Event.Register(value);
			}
			remove
			{
				OnResult_DeleteGroup_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_DeleteGroup. The DeleteGroup sinks fire it only when no per-call callback
		/// was passed.
		/// </summary>
		private WeakEvent OnResult_DeleteGroup_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactAccount">GetContactAccount</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="StartingIndex">.</param>
		/// <param name="RequestedCount">.</param>
		/// <param name="Result">.</param>
		/// <param name="NumberReturned">.</param>
		/// <param name="TotalMatches">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactAccount(
				CpX_SM_ContactService sender,
			uint StartingIndex,
			uint RequestedCount,
			string Result,
			uint NumberReturned,
			uint TotalMatches,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactAccount invocation sink setter. See <see cref="Delegate_OnResult_GetContactAccount">Delegate_OnResult_GetContactAccount</see> and <see cref="CpX_SM_ContactService.GetContactAccount">GetContactAccount</see>.
		/// This function, allows you to post GetContactAccount invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactAccount OnResult_GetContactAccount
		{
			add
			{
				OnResult_GetContactAccount_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactAccount_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactAccount. The GetContactAccount sinks fire it only when no
		/// per-call callback was passed.
		/// </summary>
		private WeakEvent OnResult_GetContactAccount_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactByAccount">GetContactByAccount</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="Account">.</param>
		/// <param name="Result">.</param>
		/// <param name="NumberReturned">.</param>
		/// <param name="TotalMatches">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactByAccount(
				CpX_SM_ContactService sender,
			string Account,
			string Result,
			uint NumberReturned,
			uint TotalMatches,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactByAccount invocation sink setter. See <see cref="Delegate_OnResult_GetContactByAccount">Delegate_OnResult_GetContactByAccount</see> and <see cref="CpX_SM_ContactService.GetContactByAccount">GetContactByAccount</see>.
		/// This function, allows you to post GetContactByAccount invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactByAccount OnResult_GetContactByAccount
		{
			add
			{
				OnResult_GetContactByAccount_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactByAccount_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactByAccount. Its sinks fire it only when no per-call callback was
		/// passed.
		/// </summary>
		private WeakEvent OnResult_GetContactByAccount_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactByContactId">GetContactByContactId</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="ContactId">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactByContactId(
				CpX_SM_ContactService sender,
			uint ContactId,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactByContactId invocation sink setter. See <see cref="Delegate_OnResult_GetContactByContactId">Delegate_OnResult_GetContactByContactId</see> and <see cref="CpX_SM_ContactService.GetContactByContactId">GetContactByContactId</see>.
		/// This function, allows you to post GetContactByContactId invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactByContactId OnResult_GetContactByContactId
		{
			add
			{
				OnResult_GetContactByContactId_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactByContactId_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactByContactId. Its sinks fire it only when no per-call callback
		/// was passed.
		/// </summary>
		private WeakEvent OnResult_GetContactByContactId_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactByGroup">GetContactByGroup</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="GroupId">.</param>
		/// <param name="StartingIndex">.</param>
		/// <param name="RequestedCount">.</param>
		/// <param name="ContactLoadDetails">.</param>
		/// <param name="Result">.</param>
		/// <param name="NumberReturned">.</param>
		/// <param name="TotalMatches">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactByGroup(
				CpX_SM_ContactService sender,
			uint GroupId,
			uint StartingIndex,
			uint RequestedCount,
			int ContactLoadDetails,
			string Result,
			uint NumberReturned,
			uint TotalMatches,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactByGroup invocation sink setter. See <see cref="Delegate_OnResult_GetContactByGroup">Delegate_OnResult_GetContactByGroup</see> and <see cref="CpX_SM_ContactService.GetContactByGroup">GetContactByGroup</see>.
		/// This function, allows you to post GetContactByGroup invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactByGroup OnResult_GetContactByGroup
		{
			add
			{
				OnResult_GetContactByGroup_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactByGroup_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactByGroup. Its sinks fire it only when no per-call callback was
		/// passed.
		/// </summary>
		private WeakEvent OnResult_GetContactByGroup_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactByLookupKey">GetContactByLookupKey</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="ContactLookupKey">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactByLookupKey(
				CpX_SM_ContactService sender,
			string ContactLookupKey,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactByLookupKey invocation sink setter. See <see cref="Delegate_OnResult_GetContactByLookupKey">Delegate_OnResult_GetContactByLookupKey</see> and <see cref="CpX_SM_ContactService.GetContactByLookupKey">GetContactByLookupKey</see>.
		/// This function, allows you to post GetContactByLookupKey invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactByLookupKey OnResult_GetContactByLookupKey
		{
			add
			{
				OnResult_GetContactByLookupKey_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactByLookupKey_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactByLookupKey. Its sinks fire it only when no per-call callback
		/// was passed.
		/// </summary>
		private WeakEvent OnResult_GetContactByLookupKey_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactByPhoneNumber">GetContactByPhoneNumber</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="PhoneNumber">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactByPhoneNumber(
				CpX_SM_ContactService sender,
			string PhoneNumber,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactByPhoneNumber invocation sink setter. See <see cref="Delegate_OnResult_GetContactByPhoneNumber">Delegate_OnResult_GetContactByPhoneNumber</see> and <see cref="CpX_SM_ContactService.GetContactByPhoneNumber">GetContactByPhoneNumber</see>.
		/// This function, allows you to post GetContactByPhoneNumber invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactByPhoneNumber OnResult_GetContactByPhoneNumber
		{
			add
			{
				OnResult_GetContactByPhoneNumber_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactByPhoneNumber_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactByPhoneNumber. Its sinks fire it only when no per-call callback
		/// was passed.
		/// </summary>
		private WeakEvent OnResult_GetContactByPhoneNumber_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactGroup">GetContactGroup</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="StartingIndex">.</param>
		/// <param name="RequestedCount">.</param>
		/// <param name="Result">.</param>
		/// <param name="NumberReturned">.</param>
		/// <param name="TotalMatches">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactGroup(
				CpX_SM_ContactService sender,
			uint StartingIndex,
			uint RequestedCount,
			string Result,
			uint NumberReturned,
			uint TotalMatches,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactGroup invocation sink setter. See <see cref="Delegate_OnResult_GetContactGroup">Delegate_OnResult_GetContactGroup</see> and <see cref="CpX_SM_ContactService.GetContactGroup">GetContactGroup</see>.
		/// This function, allows you to post GetContactGroup invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactGroup OnResult_GetContactGroup
		{
			add
			{
				OnResult_GetContactGroup_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactGroup_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactGroup. Its sinks fire it only when no per-call callback was
		/// passed.
		/// </summary>
		private WeakEvent OnResult_GetContactGroup_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="GetContactGroupbyAccount">GetContactGroupbyAccount</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="StartingIndex">.</param>
		/// <param name="RequestedCount">.</param>
		/// <param name="Account">.</param>
		/// <param name="Result">.</param>
		/// <param name="NumberReturned">.</param>
		/// <param name="TotalMatches">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_GetContactGroupbyAccount(
				CpX_SM_ContactService sender,
			uint StartingIndex,
			uint RequestedCount,
			string Account,
			string Result,
			uint NumberReturned,
			uint TotalMatches,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// GetContactGroupbyAccount invocation sink setter. See <see cref="Delegate_OnResult_GetContactGroupbyAccount">Delegate_OnResult_GetContactGroupbyAccount</see> and <see cref="CpX_SM_ContactService.GetContactGroupbyAccount">GetContactGroupbyAccount</see>.
		/// This function, allows you to post GetContactGroupbyAccount invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_GetContactGroupbyAccount OnResult_GetContactGroupbyAccount
		{
			add
			{
				OnResult_GetContactGroupbyAccount_Event.Register(value);
			}
			remove
			{
				OnResult_GetContactGroupbyAccount_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_GetContactGroupbyAccount. Its sinks fire it only when no per-call
		/// callback was passed.
		/// </summary>
		private WeakEvent OnResult_GetContactGroupbyAccount_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="SetContactAvatarData">SetContactAvatarData</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="ContactId">.</param>
		/// <param name="AvatarData">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_SetContactAvatarData(
				CpX_SM_ContactService sender,
			uint ContactId,
			byte[] AvatarData,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// SetContactAvatarData invocation sink setter. See <see cref="Delegate_OnResult_SetContactAvatarData">Delegate_OnResult_SetContactAvatarData</see> and <see cref="CpX_SM_ContactService.SetContactAvatarData">SetContactAvatarData</see>.
		/// This function, allows you to post SetContactAvatarData invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_SetContactAvatarData OnResult_SetContactAvatarData
		{
			add
			{
				OnResult_SetContactAvatarData_Event.Register(value);
			}
			remove
			{
				OnResult_SetContactAvatarData_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_SetContactAvatarData. Its sinks fire it only when no per-call callback
		/// was passed.
		/// </summary>
		private WeakEvent OnResult_SetContactAvatarData_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="UpdateContact">UpdateContact</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="OldContact">.</param>
		/// <param name="NewContact">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_UpdateContact(
				CpX_SM_ContactService sender,
			string OldContact,
			string NewContact,
			int Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// UpdateContact invocation sink setter. See <see cref="Delegate_OnResult_UpdateContact">Delegate_OnResult_UpdateContact</see> and <see cref="CpX_SM_ContactService.UpdateContact">UpdateContact</see>.
		/// This function, allows you to post UpdateContact invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_UpdateContact OnResult_UpdateContact
		{
			add
			{
				OnResult_UpdateContact_Event.Register(value);
			}
			remove
			{
				OnResult_UpdateContact_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_UpdateContact. Its sinks fire it only when no per-call callback was
		/// passed.
		/// </summary>
		private WeakEvent OnResult_UpdateContact_Event = new WeakEvent();

		/// <summary>
		/// Delegate Sink for receiving results of <see cref="UpdateGroup">UpdateGroup</see> invocations.
		/// </summary>
		/// <param name="sender">The targeted CpX_SM_ContactService instance.</param>
		/// <param name="GroupId">.</param>
		/// <param name="GroupName">.</param>
		/// <param name="Result">.</param>
		/// <param name="e">+
		/// null on success, otherwise it contains the UPnPInvokeError</param>
		/// <param name="_Tag">a custom user object</param>
		public delegate void Delegate_OnResult_UpdateGroup(
				CpX_SM_ContactService sender,
			uint GroupId,
			string GroupName,
			string Result,
			UPnPInvokeException e,
			object _Tag);

		/// <summary>
		/// UpdateGroup invocation sink setter. See <see cref="Delegate_OnResult_UpdateGroup">Delegate_OnResult_UpdateGroup</see> and <see cref="CpX_SM_ContactService.UpdateGroup">UpdateGroup</see>.
		/// This function, allows you to post UpdateGroup invocations that will watch for a
		/// response. If a delegate is assigned to this event instance, no "OnSync", or "OnResponse" events will fire after this invoke has completed, since
		/// your delegate will be the one specifically watching for this response.
		/// </summary>
		public event Delegate_OnResult_UpdateGroup OnResult_UpdateGroup
		{
			add
			{
				OnResult_UpdateGroup_Event.Register(value);
			}
			remove
			{
				OnResult_UpdateGroup_Event.UnRegister(value);
			}
		}

		/// <summary>
		/// Backs OnResult_UpdateGroup. Its sinks fire it only when no per-call callback was passed.
		/// </summary>
		private WeakEvent OnResult_UpdateGroup_Event = new WeakEvent();


		/// <summary>
		/// Holds unspecified values keyed by "threadId:EnumType". A concurrent dictionary is used
		/// because Set and Get can run on different threads at the same time. Entries are only ever
		/// added or overwritten here, never removed.
		/// </summary>
		private IDictionary<string, string> UnspecifiedTable = new ConcurrentDictionary<string, string>();

		/// <summary>
		/// Constructor invoked by CpX_SM_ContactService constructor
		/// </summary>
		/// <param name="s">UPnPService to bind to.</param>
		public CpX_SM_ContactService(UPnPService s)
		{
			// The service must be stored before the subscribe handler is attached, because
			// _subscribe_sink and every later call read _S.
			_S = s;
			
			// This wires subscription confirmations from the service to OnSubscribe. Dispose
			// removes this same handler. Without that, the service keeps a reference to this
			// wrapper through the delegate.
			_S.OnSubscribe += new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
		}

		/// <summary>
		/// Disposes this wrapper.
		/// </summary>
		/// <remarks>
		/// This function basically decouples all the event handlers associated with this object.<br/>
		/// Because most of the members of OpenSource.UPnP.AV.CpX_SM_ContactService are delegates, these delegate functions are strongly tied to the object that defined the
		/// function. If you release these UPnP object proxies, but don't decouple these functions, you'll leak the underlying
		/// UPnP object proxies.
		/// </remarks>
		public void Dispose()
		{
			// Removal works with a fresh delegate because delegates compare equal by target and
			// method. The method must be the same _subscribe_sink that the constructor attached.
			_S.OnSubscribe -= new UPnPService.UPnPEventSubscribeHandler(_subscribe_sink);
			// This drops every OnSubscribe listener so they are no longer reachable from this
			// wrapper. The WeakEvent registrations are left as they are.
			OnSubscribe = null;

		}

		/// <summary>
		/// Subscribe to UPnP Events
		/// </summary>
		/// <param name="Timeout">Specified Timeout</param>
		public void _subscribe(int Timeout)
		{
			// The timeout goes straight to the service. The outcome arrives later through
			// _subscribe_sink and OnSubscribe, not as a return value.
			_S.Subscribe(Timeout, null);
		}

		/// <summary>
		/// Internal Sink for subscription results
		/// </summary>
		/// <param name="sender">The underlying UPnPService</param>
		/// <param name="OK">Flag to indicate subscription results</param>
		protected void _subscribe_sink(UPnPService sender, bool OK)
		{
			// Forwards the result with this wrapper, not the raw service, as the sender. It does
			// nothing when no one listens.
			if (OnSubscribe!=null) OnSubscribe(this, OK);
		}
		/// <summary>
		/// Sets unspecified values. Call this method before making invocations,
		/// which contain unspecified parameters.
		/// </summary>
		public void SetUnspecifiedValue(string EnumType, string val)
		{
			// The key is scoped to the calling thread, so a value set on one thread is not seen by
			// another. For example, thread 12 setting "Count" stores under "12:Count".
			string t = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
			// Setting again for the same thread and type overwrites the earlier value.
			UnspecifiedTable[t]=val;
		}
		/// <summary>
		/// Get unspecified values. Retriev unspecified values. 
		/// See <see cref="SetUnspecifiedValue">SetUnspecifiedValue</see>
		/// </summary>
		public string GetUnspecifiedValue(string EnumType)
		{
			// The key is built the same way as in SetUnspecifiedValue. A lookup only hits when it
			// runs on the same thread that set the value.
			string t = Utils.GetCurrentThreadId().ToString() + ":" + EnumType;
			// A missing entry yields an empty string rather than throwing. Callers cannot tell
			// "never set" apart from "set to empty".
			if (!UnspecifiedTable.ContainsKey(t)) {return ("");} 
			return(UnspecifiedTable[t]);
		}



		/// <summary>
		/// Determines if A_ARG_TYPE_PhoneNumber exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_PhoneNumber
		{
			get
			{				
				// This is false when the bound service's description declares no variable of this
				// name. In that case the A_ARG_TYPE_PhoneNumber getter has nothing to read.
				if(_S.GetStateVariableObject("A_ARG_TYPE_PhoneNumber") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_ContactLookupKeys exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ContactLookupKeys
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_ContactLookupKeys; it is false when the
				// service does not declare the variable.
				if(_S.GetStateVariableObject("A_ARG_TYPE_ContactLookupKeys") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_ContactLoadDetails exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ContactLoadDetails
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_ContactLoadDetails. That getter unboxes to
				// int, so an absent or null value there throws rather than returning a default.
				if(_S.GetStateVariableObject("A_ARG_TYPE_ContactLoadDetails") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_Group exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Group
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_Group.
				if(_S.GetStateVariableObject("A_ARG_TYPE_Group") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_GroupId exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_GroupId
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_GroupId, whose getter unboxes to uint and
				// throws on null.
				if(_S.GetStateVariableObject("A_ARG_TYPE_GroupId") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_AvatarData exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_AvatarData
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_AvatarData.
				if(_S.GetStateVariableObject("A_ARG_TYPE_AvatarData") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_Contact exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Contact
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_Contact.
				if(_S.GetStateVariableObject("A_ARG_TYPE_Contact") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_Result exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Result
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_Result.
				if(_S.GetStateVariableObject("A_ARG_TYPE_Result") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_ContactLookupKey exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ContactLookupKey
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_ContactLookupKey.
				if(_S.GetStateVariableObject("A_ARG_TYPE_ContactLookupKey") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_ContactPosition exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ContactPosition
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_ContactPosition, whose getter unboxes to
				// int and throws on null.
				if(_S.GetStateVariableObject("A_ARG_TYPE_ContactPosition") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_GroupName exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_GroupName
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_GroupName.
				if(_S.GetStateVariableObject("A_ARG_TYPE_GroupName") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_ContactId exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_ContactId
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_ContactId, whose getter unboxes to uint and
				// throws on null.
				if(_S.GetStateVariableObject("A_ARG_TYPE_ContactId") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_Index exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Index
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_Index, whose getter unboxes to uint and
				// throws on null.
				if(_S.GetStateVariableObject("A_ARG_TYPE_Index") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_Account exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Account
		{
			get
			{				
				// False when the service does not declare A_ARG_TYPE_Account.
				if(_S.GetStateVariableObject("A_ARG_TYPE_Account") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if A_ARG_TYPE_Count exists.
		/// </summary>
		public bool HasStateVariable_A_ARG_TYPE_Count
		{
			get
			{				
				// Check this before reading A_ARG_TYPE_Count, whose getter unboxes to uint and
				// throws on null.
				if(_S.GetStateVariableObject("A_ARG_TYPE_Count") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_PhoneNumber
		/// </summary>
		public string A_ARG_TYPE_PhoneNumber
		{
			get
			{
				// A reference-type cast, so a null value comes back as null. A value of another
				// type throws InvalidCastException.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_PhoneNumber")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_ContactLookupKeys
		/// </summary>
		public string A_ARG_TYPE_ContactLookupKeys
		{
			get
			{
				// The cast to string passes null through and throws on any other type.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_ContactLookupKeys")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_ContactLoadDetails
		/// </summary>
		public int A_ARG_TYPE_ContactLoadDetails
		{
			get
			{
				// Unboxing requires the stored object to be exactly a boxed int. Null throws
				// NullReferenceException, and a boxed uint or a string throws
				// InvalidCastException.
				return(((int)_S.GetStateVariable("A_ARG_TYPE_ContactLoadDetails")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_Group
		/// </summary>
		public string A_ARG_TYPE_Group
		{
			get
			{
				// The cast to string passes null through.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_Group")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_GroupId
		/// </summary>
		public uint A_ARG_TYPE_GroupId
		{
			get
			{
				// Unboxing requires a boxed uint exactly. A boxed int with the same number still
				// throws.
				return(((uint)_S.GetStateVariable("A_ARG_TYPE_GroupId")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_AvatarData
		/// </summary>
		public byte[] A_ARG_TYPE_AvatarData
		{
			get
			{
				// Returns whatever array the service holds, not a copy made here.
				return(((byte[])_S.GetStateVariable("A_ARG_TYPE_AvatarData")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_Contact
		/// </summary>
		public string A_ARG_TYPE_Contact
		{
			get
			{
				// The cast to string passes null through.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_Contact")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_Result
		/// </summary>
		public string A_ARG_TYPE_Result
		{
			get
			{
				// The cast to string passes null through.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_Result")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_ContactLookupKey
		/// </summary>
		public string A_ARG_TYPE_ContactLookupKey
		{
			get
			{
				// The cast to string passes null through.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_ContactLookupKey")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_ContactPosition
		/// </summary>
		public int A_ARG_TYPE_ContactPosition
		{
			get
			{
				// Unboxing requires a boxed int exactly, and null throws.
				return(((int)_S.GetStateVariable("A_ARG_TYPE_ContactPosition")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_GroupName
		/// </summary>
		public string A_ARG_TYPE_GroupName
		{
			get
			{
				// The cast to string passes null through.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_GroupName")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_ContactId
		/// </summary>
		public uint A_ARG_TYPE_ContactId
		{
			get
			{
				// Unboxing requires a boxed uint exactly, and null throws.
				return(((uint)_S.GetStateVariable("A_ARG_TYPE_ContactId")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_Index
		/// </summary>
		public uint A_ARG_TYPE_Index
		{
			get
			{
				// Unboxing requires a boxed uint exactly, and null throws.
				return(((uint)_S.GetStateVariable("A_ARG_TYPE_Index")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_Account
		/// </summary>
		public string A_ARG_TYPE_Account
		{
			get
			{
				// The cast to string passes null through.
				return(((string)_S.GetStateVariable("A_ARG_TYPE_Account")));
			}
		}

		/// <summary>
		/// Gets the Value of A_ARG_TYPE_Count
		/// </summary>
		public uint A_ARG_TYPE_Count
		{
			get
			{
				// Unboxing requires a boxed uint exactly, and null throws.
				return(((uint)_S.GetStateVariable("A_ARG_TYPE_Count")));
			}
		}





		/// <summary>
		/// Determines if the AddContact action exists.
		/// </summary>
		public bool HasAction_AddContact
		{
			get
			{				
				// False when the bound service does not list this action. Invoking AddContact on
				// such a service goes to the service without any check in this class.
				if (_S.GetAction("AddContact") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the AddGroup action exists.
		/// </summary>
		public bool HasAction_AddGroup
		{
			get
			{				
				// False when the service does not list AddGroup.
				if (_S.GetAction("AddGroup") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the DeleteContact action exists.
		/// </summary>
		public bool HasAction_DeleteContact
		{
			get
			{				
				// False when the service does not list DeleteContact.
				if (_S.GetAction("DeleteContact") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the DeleteContacts action exists.
		/// </summary>
		public bool HasAction_DeleteContacts
		{
			get
			{				
				// False when the service does not list DeleteContacts.
				if (_S.GetAction("DeleteContacts") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the DeleteGroup action exists.
		/// </summary>
		public bool HasAction_DeleteGroup
		{
			get
			{				
				// False when the service does not list DeleteGroup.
				if (_S.GetAction("DeleteGroup") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactAccount action exists.
		/// </summary>
		public bool HasAction_GetContactAccount
		{
			get
			{				
				// False when the service does not list GetContactAccount.
				if (_S.GetAction("GetContactAccount") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactByAccount action exists.
		/// </summary>
		public bool HasAction_GetContactByAccount
		{
			get
			{				
				// False when the service does not list GetContactByAccount.
				if (_S.GetAction("GetContactByAccount") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactByContactId action exists.
		/// </summary>
		public bool HasAction_GetContactByContactId
		{
			get
			{				
				// False when the service does not list GetContactByContactId.
				if (_S.GetAction("GetContactByContactId") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactByGroup action exists.
		/// </summary>
		public bool HasAction_GetContactByGroup
		{
			get
			{				
				// False when the service does not list GetContactByGroup.
				if (_S.GetAction("GetContactByGroup") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactByLookupKey action exists.
		/// </summary>
		public bool HasAction_GetContactByLookupKey
		{
			get
			{				
				// False when the service does not list GetContactByLookupKey.
				if (_S.GetAction("GetContactByLookupKey") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactByPhoneNumber action exists.
		/// </summary>
		public bool HasAction_GetContactByPhoneNumber
		{
			get
			{				
				// False when the service does not list GetContactByPhoneNumber.
				if (_S.GetAction("GetContactByPhoneNumber") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactGroup action exists.
		/// </summary>
		public bool HasAction_GetContactGroup
		{
			get
			{				
				// False when the service does not list GetContactGroup.
				if (_S.GetAction("GetContactGroup") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the GetContactGroupbyAccount action exists.
		/// </summary>
		public bool HasAction_GetContactGroupbyAccount
		{
			get
			{				
				// False when the service does not list GetContactGroupbyAccount.
				if (_S.GetAction("GetContactGroupbyAccount") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the SetContactAvatarData action exists.
		/// </summary>
		public bool HasAction_SetContactAvatarData
		{
			get
			{				
				// False when the service does not list SetContactAvatarData.
				if (_S.GetAction("SetContactAvatarData") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the UpdateContact action exists.
		/// </summary>
		public bool HasAction_UpdateContact
		{
			get
			{				
				// False when the service does not list UpdateContact.
				if (_S.GetAction("UpdateContact") == null) return(false);
				return(true);
			}
		}

		/// <summary>
		/// Determines if the UpdateGroup action exists.
		/// </summary>
		public bool HasAction_UpdateGroup
		{
			get
			{				
				// False when the service does not list UpdateGroup.
				if (_S.GetAction("UpdateGroup") == null) return(false);
				return(true);
			}
		}




		/// <summary>
		/// This function evokes the AddContact method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="Contact">The input value of type string, passed to AddContact. A_ARG_TYPE_Contact is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by AddContact. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <param name="NumberReturned">The resulting output value of type uint, returned by AddContact. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="TotalMatches">The resulting output value of type uint, returned by AddContact. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="Position">The resulting output value of type uint, returned by AddContact. A_ARG_TYPE_Index is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_AddContact(string Contact, out string Result, out uint NumberReturned, out uint TotalMatches, out uint Position)
		{
			// The array holds the input first, then four output slots seeded with empty strings.
			// The reads after the call go by index, so this order and the order of the reads must
			// stay in step.
			UPnPArgument[] ____Args = new UPnPArgument[5]
			{
				new UPnPArgument("Contact", Contact),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
				new UPnPArgument("Position", ""),
			};
			// On failure this throws UPnPInvokeException, so no out parameter below is assigned
			// and the caller sees only the exception.
			_S.InvokeSync("AddContact", ____Args);
			Contact = (string)____Args[0].DataValue;
			// Index 1 is Result; the cast to string passes null through.
			Result = (string)____Args[1].DataValue;
			// Each uint unbox needs the service to have replaced the empty-string seed with a
			// boxed uint. A slot still holding the seed makes the cast throw InvalidCastException.
			NumberReturned = (uint)____Args[2].DataValue;
			TotalMatches = (uint)____Args[3].DataValue;
			// Position is the fifth slot; it is read the same way as the two counts.
			Position = (uint)____Args[4].DataValue;
		}
		/// <summary>
		/// This function evokes the AddContact method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_AddContact">OnResult</see> event, or your
		/// specified callback (See <see cref="AddContact(string Contact, object _Tag, Delegate_OnResult_AddContact _Callback)">the function prototype
		/// AddContact(Contact,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_AddContact">OnResult_AddContact</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void AddContact(string Contact)
		{
			// Null tag and null callback route the reply to OnResult_AddContact rather than to a
			// per-call delegate.
			AddContact(Contact, null, null);
		}
		/// <summary>
		/// This function evokes the AddContact method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_AddContact">OnResult</see> event, or your
		/// specified callback (See <see cref="AddContact(string Contact, object _Tag, Delegate_OnResult_AddContact _Callback)">the function prototype
		/// AddContact(Contact,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_AddContact">OnResult_AddContact</see>), but never both.
		/// See <see cref="Delegate_OnResult_AddContact">AddContact Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the AddContact response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_AddContact">AddContact Callback Delegate</see></param>
		public void AddContact(string Contact, object _Tag, Delegate_OnResult_AddContact _Callback)
		{
			// The layout matches Sync_AddContact. Sink_AddContact reads the same five indices, so
			// these three places must change together.
			UPnPArgument[] ____Args = new UPnPArgument[5]
			{
				new UPnPArgument("Contact", Contact),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
				new UPnPArgument("Position", ""),
			};
			// The state array is {_Tag, _Callback}. Both sinks read the callback from slot 1 and
			// the tag from slot 0, so swapping the order breaks both. The call returns before the
			// reply arrives.
			_S.InvokeAsync("AddContact", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_AddContact), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_AddContact));
		}
		/// <summary>
		/// This runs on the thread the UPnP stack uses for the reply, not on the thread that called
		/// AddContact.
		/// </summary>
		private void Sink_AddContact(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// The cast relies on the state array built in AddContact; any other state type throws
			// here.
			object[] state = (object[])_Tag;
			// A per-call callback takes precedence. When it is set, handlers on
			// OnResult_AddContact are not called for this reply.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_AddContact)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, (uint)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_AddContact_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (uint)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On failure the input is echoed from Args. Each output is replaced by a freshly created
		/// default for its type instead of what the service left in the slot, and e carries the
		/// error.
		/// </summary>
		private void Error_Sink_AddContact(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same {_Tag, _Callback} layout as in the success sink.
			object[] state = (object[])_Tag;
			// The same choice as in the success path: either the per-call callback or the event,
			// never both.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_AddContact)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_AddContact_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the AddGroup method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="GroupName">The input value of type string, passed to AddGroup. A_ARG_TYPE_GroupName is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by AddGroup. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_AddGroup(string GroupName, out string Result)
		{
			// Input first, then the Result slot seeded with an empty string. The reads below
			// depend on this order.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("GroupName", GroupName),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure, leaving Result unassigned.
			_S.InvokeSync("AddGroup", ____Args);
			GroupName = (string)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the AddGroup method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_AddGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="AddGroup(string GroupName, object _Tag, Delegate_OnResult_AddGroup _Callback)">the function prototype
		/// AddGroup(GroupName,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_AddGroup">OnResult_AddGroup</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void AddGroup(string GroupName)
		{
			// Null tag and callback send the reply to OnResult_AddGroup.
			AddGroup(GroupName, null, null);
		}
		/// <summary>
		/// This function evokes the AddGroup method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_AddGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="AddGroup(string GroupName, object _Tag, Delegate_OnResult_AddGroup _Callback)">the function prototype
		/// AddGroup(GroupName,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_AddGroup">OnResult_AddGroup</see>), but never both.
		/// See <see cref="Delegate_OnResult_AddGroup">AddGroup Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the AddGroup response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_AddGroup">AddGroup Callback Delegate</see></param>
		public void AddGroup(string GroupName, object _Tag, Delegate_OnResult_AddGroup _Callback)
		{
			// The layout matches Sync_AddGroup and the indices read by Sink_AddGroup.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("GroupName", GroupName),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}; the sinks index into it by position. The call
			// returns before the reply arrives.
			_S.InvokeAsync("AddGroup", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_AddGroup), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_AddGroup));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_AddGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the two-element array built in AddGroup.
			object[] state = (object[])_Tag;
			// A non-null callback suppresses OnResult_AddGroup for this reply.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_AddGroup)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_AddGroup_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the GroupName input is echoed, Result becomes a new default string instance,
		/// and e carries the error.
		/// </summary>
		private void Error_Sink_AddGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same {_Tag, _Callback} layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_AddGroup)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_AddGroup_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the DeleteContact method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="ContactLookupKey">The input value of type string, passed to DeleteContact. A_ARG_TYPE_ContactLookupKey is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by DeleteContact. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_DeleteContact(string ContactLookupKey, out string Result)
		{
			// The lookup key goes first and the Result slot second; the reads below use these
			// indices.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactLookupKey", ContactLookupKey),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("DeleteContact", ____Args);
			ContactLookupKey = (string)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the DeleteContact method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_DeleteContact">OnResult</see> event, or your
		/// specified callback (See <see cref="DeleteContact(string ContactLookupKey, object _Tag, Delegate_OnResult_DeleteContact _Callback)">the function prototype
		/// DeleteContact(ContactLookupKey,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_DeleteContact">OnResult_DeleteContact</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void DeleteContact(string ContactLookupKey)
		{
			// Null tag and callback send the reply to OnResult_DeleteContact.
			DeleteContact(ContactLookupKey, null, null);
		}
		/// <summary>
		/// This function evokes the DeleteContact method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_DeleteContact">OnResult</see> event, or your
		/// specified callback (See <see cref="DeleteContact(string ContactLookupKey, object _Tag, Delegate_OnResult_DeleteContact _Callback)">the function prototype
		/// DeleteContact(ContactLookupKey,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_DeleteContact">OnResult_DeleteContact</see>), but never both.
		/// See <see cref="Delegate_OnResult_DeleteContact">DeleteContact Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the DeleteContact response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_DeleteContact">DeleteContact Callback Delegate</see></param>
		public void DeleteContact(string ContactLookupKey, object _Tag, Delegate_OnResult_DeleteContact _Callback)
		{
			// This must stay in the same order as Sync_DeleteContact and as the indices in the
			// sinks.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactLookupKey", ContactLookupKey),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}; the sinks depend on this order.
			_S.InvokeAsync("DeleteContact", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteContact), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteContact));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_DeleteContact(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in DeleteContact.
			object[] state = (object[])_Tag;
			// A per-call callback excludes the event for this reply.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_DeleteContact)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_DeleteContact_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the key is echoed and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_DeleteContact(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_DeleteContact)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_DeleteContact_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the DeleteContacts method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="ContactLookupKeys">The input value of type string, passed to DeleteContacts. A_ARG_TYPE_ContactLookupKeys is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by DeleteContacts. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_DeleteContacts(string ContactLookupKeys, out string Result)
		{
			// The multi-key input goes first and Result second; the reads below use these indices.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactLookupKeys", ContactLookupKeys),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("DeleteContacts", ____Args);
			ContactLookupKeys = (string)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the DeleteContacts method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_DeleteContacts">OnResult</see> event, or your
		/// specified callback (See <see cref="DeleteContacts(string ContactLookupKeys, object _Tag, Delegate_OnResult_DeleteContacts _Callback)">the function prototype
		/// DeleteContacts(ContactLookupKeys,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_DeleteContacts">OnResult_DeleteContacts</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void DeleteContacts(string ContactLookupKeys)
		{
			// Null tag and callback send the reply to OnResult_DeleteContacts.
			DeleteContacts(ContactLookupKeys, null, null);
		}
		/// <summary>
		/// This function evokes the DeleteContacts method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_DeleteContacts">OnResult</see> event, or your
		/// specified callback (See <see cref="DeleteContacts(string ContactLookupKeys, object _Tag, Delegate_OnResult_DeleteContacts _Callback)">the function prototype
		/// DeleteContacts(ContactLookupKeys,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_DeleteContacts">OnResult_DeleteContacts</see>), but never both.
		/// See <see cref="Delegate_OnResult_DeleteContacts">DeleteContacts Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the DeleteContacts response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_DeleteContacts">DeleteContacts Callback Delegate</see></param>
		public void DeleteContacts(string ContactLookupKeys, object _Tag, Delegate_OnResult_DeleteContacts _Callback)
		{
			// This must stay in the same order as Sync_DeleteContacts and as the sink indices.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactLookupKeys", ContactLookupKeys),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("DeleteContacts", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteContacts), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteContacts));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_DeleteContacts(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in DeleteContacts.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_DeleteContacts)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_DeleteContacts_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the keys are echoed and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_DeleteContacts(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_DeleteContacts)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_DeleteContacts_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the DeleteGroup method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="GroupId">The input value of type uint, passed to DeleteGroup. A_ARG_TYPE_GroupId is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by DeleteGroup. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_DeleteGroup(uint GroupId, out string Result)
		{
			// GroupId is passed boxed as uint. The sinks unbox slot 0 as uint, so its type must
			// stay uint.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("GroupId", GroupId),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("DeleteGroup", ____Args);
			GroupId = (uint)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the DeleteGroup method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_DeleteGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="DeleteGroup(uint GroupId, object _Tag, Delegate_OnResult_DeleteGroup _Callback)">the function prototype
		/// DeleteGroup(GroupId,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_DeleteGroup">OnResult_DeleteGroup</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void DeleteGroup(uint GroupId)
		{
			// Null tag and callback send the reply to OnResult_DeleteGroup.
			DeleteGroup(GroupId, null, null);
		}
		/// <summary>
		/// This function evokes the DeleteGroup method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_DeleteGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="DeleteGroup(uint GroupId, object _Tag, Delegate_OnResult_DeleteGroup _Callback)">the function prototype
		/// DeleteGroup(GroupId,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_DeleteGroup">OnResult_DeleteGroup</see>), but never both.
		/// See <see cref="Delegate_OnResult_DeleteGroup">DeleteGroup Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the DeleteGroup response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_DeleteGroup">DeleteGroup Callback Delegate</see></param>
		public void DeleteGroup(uint GroupId, object _Tag, Delegate_OnResult_DeleteGroup _Callback)
		{
			// This must stay in the same order and types as Sync_DeleteGroup and the sink casts.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("GroupId", GroupId),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("DeleteGroup", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_DeleteGroup), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_DeleteGroup));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_DeleteGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in DeleteGroup.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_DeleteGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_DeleteGroup_Event.Fire(this, (uint)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error GroupId is echoed from slot 0 and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_DeleteGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_DeleteGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_DeleteGroup_Event.Fire(this, (uint)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactAccount method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="StartingIndex">The input value of type uint, passed to GetContactAccount. A_ARG_TYPE_Index is relatedto this type.</param>
		/// <param name="RequestedCount">The input value of type uint, passed to GetContactAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactAccount. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <param name="NumberReturned">The resulting output value of type uint, returned by GetContactAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="TotalMatches">The resulting output value of type uint, returned by GetContactAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactAccount(uint StartingIndex, uint RequestedCount, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// The paging inputs come first, then three output slots. For example, StartingIndex 20
			// with RequestedCount 10 asks for the third page of ten. The reads below follow this
			// order.
			UPnPArgument[] ____Args = new UPnPArgument[5]
			{
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// Throws UPnPInvokeException on failure, so none of the three outputs is assigned.
			_S.InvokeSync("GetContactAccount", ____Args);
			StartingIndex = (uint)____Args[0].DataValue;
			RequestedCount = (uint)____Args[1].DataValue;
			// Result sits at index 2 because the two paging inputs occupy 0 and 1.
			Result = (string)____Args[2].DataValue;
			// Both counts are unboxed as uint and throw if the service left the empty-string seed
			// in place.
			NumberReturned = (uint)____Args[3].DataValue;
			TotalMatches = (uint)____Args[4].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactAccount method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactAccount">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactAccount(uint StartingIndex, uint RequestedCount, object _Tag, Delegate_OnResult_GetContactAccount _Callback)">the function prototype
		/// GetContactAccount(StartingIndex,RequestedCount,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactAccount">OnResult_GetContactAccount</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactAccount(uint StartingIndex, uint RequestedCount)
		{
			// Null tag and callback send the reply to OnResult_GetContactAccount.
			GetContactAccount(StartingIndex, RequestedCount, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactAccount method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactAccount">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactAccount(uint StartingIndex, uint RequestedCount, object _Tag, Delegate_OnResult_GetContactAccount _Callback)">the function prototype
		/// GetContactAccount(StartingIndex,RequestedCount,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactAccount">OnResult_GetContactAccount</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactAccount">GetContactAccount Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactAccount response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactAccount">GetContactAccount Callback Delegate</see></param>
		public void GetContactAccount(uint StartingIndex, uint RequestedCount, object _Tag, Delegate_OnResult_GetContactAccount _Callback)
		{
			// This must stay in the same order as Sync_GetContactAccount and the sink indices 0 to
			// 4.
			UPnPArgument[] ____Args = new UPnPArgument[5]
			{
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactAccount", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactAccount), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactAccount));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack; the paging inputs are echoed back to
		/// the receiver.
		/// </summary>
		private void Sink_GetContactAccount(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactAccount.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactAccount)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactAccount_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error both paging inputs are echoed, and Result and both counts are fresh defaults,
		/// so the counts read as 0 next to a non-null e.
		/// </summary>
		private void Error_Sink_GetContactAccount(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactAccount)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactAccount_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactByAccount method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="Account">The input value of type string, passed to GetContactByAccount. A_ARG_TYPE_Account is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactByAccount. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <param name="NumberReturned">The resulting output value of type uint, returned by GetContactByAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="TotalMatches">The resulting output value of type uint, returned by GetContactByAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactByAccount(string Account, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// The account goes first, then three output slots; the reads below use indices 0 to 3.
			UPnPArgument[] ____Args = new UPnPArgument[4]
			{
				new UPnPArgument("Account", Account),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("GetContactByAccount", ____Args);
			Account = (string)____Args[0].DataValue;
			Result = (string)____Args[1].DataValue;
			// The counts are unboxed as uint and throw if the seed string was left in place.
			NumberReturned = (uint)____Args[2].DataValue;
			TotalMatches = (uint)____Args[3].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactByAccount method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByAccount">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByAccount(string Account, object _Tag, Delegate_OnResult_GetContactByAccount _Callback)">the function prototype
		/// GetContactByAccount(Account,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByAccount">OnResult_GetContactByAccount</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactByAccount(string Account)
		{
			// Null tag and callback send the reply to OnResult_GetContactByAccount.
			GetContactByAccount(Account, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactByAccount method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByAccount">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByAccount(string Account, object _Tag, Delegate_OnResult_GetContactByAccount _Callback)">the function prototype
		/// GetContactByAccount(Account,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByAccount">OnResult_GetContactByAccount</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactByAccount">GetContactByAccount Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactByAccount response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactByAccount">GetContactByAccount Callback Delegate</see></param>
		public void GetContactByAccount(string Account, object _Tag, Delegate_OnResult_GetContactByAccount _Callback)
		{
			// This must stay in the same order as Sync_GetContactByAccount and the sink indices.
			UPnPArgument[] ____Args = new UPnPArgument[4]
			{
				new UPnPArgument("Account", Account),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactByAccount", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactByAccount), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactByAccount));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_GetContactByAccount(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactByAccount.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByAccount)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, (uint)Args[2].DataValue, (uint)Args[3].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByAccount_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (uint)Args[2].DataValue, (uint)Args[3].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the account is echoed, Result is a default string and both counts are default
		/// uints.
		/// </summary>
		private void Error_Sink_GetContactByAccount(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByAccount)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByAccount_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactByContactId method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="ContactId">The input value of type uint, passed to GetContactByContactId. A_ARG_TYPE_ContactId is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactByContactId. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactByContactId(uint ContactId, out string Result)
		{
			// ContactId is boxed as uint; the sinks unbox slot 0 as uint.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactId", ContactId),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("GetContactByContactId", ____Args);
			ContactId = (uint)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactByContactId method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByContactId">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByContactId(uint ContactId, object _Tag, Delegate_OnResult_GetContactByContactId _Callback)">the function prototype
		/// GetContactByContactId(ContactId,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByContactId">OnResult_GetContactByContactId</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactByContactId(uint ContactId)
		{
			// Null tag and callback send the reply to OnResult_GetContactByContactId.
			GetContactByContactId(ContactId, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactByContactId method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByContactId">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByContactId(uint ContactId, object _Tag, Delegate_OnResult_GetContactByContactId _Callback)">the function prototype
		/// GetContactByContactId(ContactId,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByContactId">OnResult_GetContactByContactId</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactByContactId">GetContactByContactId Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactByContactId response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactByContactId">GetContactByContactId Callback Delegate</see></param>
		public void GetContactByContactId(uint ContactId, object _Tag, Delegate_OnResult_GetContactByContactId _Callback)
		{
			// This must stay in the same order and types as Sync_GetContactByContactId.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactId", ContactId),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactByContactId", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactByContactId), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactByContactId));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_GetContactByContactId(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactByContactId.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByContactId)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByContactId_Event.Fire(this, (uint)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the id is echoed and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_GetContactByContactId(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByContactId)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByContactId_Event.Fire(this, (uint)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactByGroup method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="GroupId">The input value of type uint, passed to GetContactByGroup. A_ARG_TYPE_GroupId is relatedto this type.</param>
		/// <param name="StartingIndex">The input value of type uint, passed to GetContactByGroup. A_ARG_TYPE_Index is relatedto this type.</param>
		/// <param name="RequestedCount">The input value of type uint, passed to GetContactByGroup. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="ContactLoadDetails">The input value of type int, passed to GetContactByGroup. A_ARG_TYPE_ContactLoadDetails is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactByGroup. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <param name="NumberReturned">The resulting output value of type uint, returned by GetContactByGroup. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="TotalMatches">The resulting output value of type uint, returned by GetContactByGroup. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactByGroup(uint GroupId, uint StartingIndex, uint RequestedCount, int ContactLoadDetails, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// Four inputs come first: group id, paging start, page size and the load-details flag,
			// which is int rather than uint. Three output slots follow. The reads and the sink
			// casts depend on both the order and the types.
			UPnPArgument[] ____Args = new UPnPArgument[7]
			{
				new UPnPArgument("GroupId", GroupId),
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("ContactLoadDetails", ContactLoadDetails),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// Throws UPnPInvokeException on failure, leaving all three outputs unassigned.
			_S.InvokeSync("GetContactByGroup", ____Args);
			GroupId = (uint)____Args[0].DataValue;
			StartingIndex = (uint)____Args[1].DataValue;
			RequestedCount = (uint)____Args[2].DataValue;
			// Slot 3 is unboxed as int, unlike its uint neighbours; a boxed uint here would throw.
			ContactLoadDetails = (int)____Args[3].DataValue;
			// Result is at index 4, after the four inputs.
			Result = (string)____Args[4].DataValue;
			// The counts at indices 5 and 6 are unboxed as uint.
			NumberReturned = (uint)____Args[5].DataValue;
			TotalMatches = (uint)____Args[6].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactByGroup method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByGroup(uint GroupId, uint StartingIndex, uint RequestedCount, int ContactLoadDetails, object _Tag, Delegate_OnResult_GetContactByGroup _Callback)">the function prototype
		/// GetContactByGroup(GroupId,StartingIndex,RequestedCount,ContactLoadDetails,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByGroup">OnResult_GetContactByGroup</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactByGroup(uint GroupId, uint StartingIndex, uint RequestedCount, int ContactLoadDetails)
		{
			// Null tag and callback send the reply to OnResult_GetContactByGroup.
			GetContactByGroup(GroupId, StartingIndex, RequestedCount, ContactLoadDetails, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactByGroup method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByGroup(uint GroupId, uint StartingIndex, uint RequestedCount, int ContactLoadDetails, object _Tag, Delegate_OnResult_GetContactByGroup _Callback)">the function prototype
		/// GetContactByGroup(GroupId,StartingIndex,RequestedCount,ContactLoadDetails,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByGroup">OnResult_GetContactByGroup</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactByGroup">GetContactByGroup Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactByGroup response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactByGroup">GetContactByGroup Callback Delegate</see></param>
		public void GetContactByGroup(uint GroupId, uint StartingIndex, uint RequestedCount, int ContactLoadDetails, object _Tag, Delegate_OnResult_GetContactByGroup _Callback)
		{
			// This must stay in the same order and types as Sync_GetContactByGroup and the sink
			// casts, indices 0 to 6.
			UPnPArgument[] ____Args = new UPnPArgument[7]
			{
				new UPnPArgument("GroupId", GroupId),
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("ContactLoadDetails", ContactLoadDetails),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactByGroup", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactByGroup), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactByGroup));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack; all four inputs are echoed back.
		/// </summary>
		private void Sink_GetContactByGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactByGroup.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (uint)Args[2].DataValue, (int)Args[3].DataValue, (string)Args[4].DataValue, (uint)Args[5].DataValue, (uint)Args[6].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByGroup_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (uint)Args[2].DataValue, (int)Args[3].DataValue, (string)Args[4].DataValue, (uint)Args[5].DataValue, (uint)Args[6].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the four inputs are echoed, and Result and both counts are fresh defaults (an
		/// empty result with counts of 0).
		/// </summary>
		private void Error_Sink_GetContactByGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (uint)Args[2].DataValue, (int)Args[3].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByGroup_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (uint)Args[2].DataValue, (int)Args[3].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactByLookupKey method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="ContactLookupKey">The input value of type string, passed to GetContactByLookupKey. A_ARG_TYPE_ContactLookupKey is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactByLookupKey. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactByLookupKey(string ContactLookupKey, out string Result)
		{
			// The key goes first and Result second; the reads below use these indices.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactLookupKey", ContactLookupKey),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("GetContactByLookupKey", ____Args);
			ContactLookupKey = (string)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactByLookupKey method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByLookupKey">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByLookupKey(string ContactLookupKey, object _Tag, Delegate_OnResult_GetContactByLookupKey _Callback)">the function prototype
		/// GetContactByLookupKey(ContactLookupKey,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByLookupKey">OnResult_GetContactByLookupKey</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactByLookupKey(string ContactLookupKey)
		{
			// Null tag and callback send the reply to OnResult_GetContactByLookupKey.
			GetContactByLookupKey(ContactLookupKey, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactByLookupKey method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByLookupKey">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByLookupKey(string ContactLookupKey, object _Tag, Delegate_OnResult_GetContactByLookupKey _Callback)">the function prototype
		/// GetContactByLookupKey(ContactLookupKey,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByLookupKey">OnResult_GetContactByLookupKey</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactByLookupKey">GetContactByLookupKey Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactByLookupKey response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactByLookupKey">GetContactByLookupKey Callback Delegate</see></param>
		public void GetContactByLookupKey(string ContactLookupKey, object _Tag, Delegate_OnResult_GetContactByLookupKey _Callback)
		{
			// This must stay in the same order as Sync_GetContactByLookupKey.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("ContactLookupKey", ContactLookupKey),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactByLookupKey", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactByLookupKey), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactByLookupKey));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_GetContactByLookupKey(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactByLookupKey.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByLookupKey)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByLookupKey_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the key is echoed and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_GetContactByLookupKey(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByLookupKey)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByLookupKey_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactByPhoneNumber method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="PhoneNumber">The input value of type string, passed to GetContactByPhoneNumber. A_ARG_TYPE_PhoneNumber is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactByPhoneNumber. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactByPhoneNumber(string PhoneNumber, out string Result)
		{
			// The phone number goes first and Result second.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("PhoneNumber", PhoneNumber),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("GetContactByPhoneNumber", ____Args);
			PhoneNumber = (string)____Args[0].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[1].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactByPhoneNumber method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByPhoneNumber">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByPhoneNumber(string PhoneNumber, object _Tag, Delegate_OnResult_GetContactByPhoneNumber _Callback)">the function prototype
		/// GetContactByPhoneNumber(PhoneNumber,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByPhoneNumber">OnResult_GetContactByPhoneNumber</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactByPhoneNumber(string PhoneNumber)
		{
			// Null tag and callback send the reply to OnResult_GetContactByPhoneNumber.
			GetContactByPhoneNumber(PhoneNumber, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactByPhoneNumber method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactByPhoneNumber">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactByPhoneNumber(string PhoneNumber, object _Tag, Delegate_OnResult_GetContactByPhoneNumber _Callback)">the function prototype
		/// GetContactByPhoneNumber(PhoneNumber,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactByPhoneNumber">OnResult_GetContactByPhoneNumber</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactByPhoneNumber">GetContactByPhoneNumber Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactByPhoneNumber response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactByPhoneNumber">GetContactByPhoneNumber Callback Delegate</see></param>
		public void GetContactByPhoneNumber(string PhoneNumber, object _Tag, Delegate_OnResult_GetContactByPhoneNumber _Callback)
		{
			// This must stay in the same order as Sync_GetContactByPhoneNumber.
			UPnPArgument[] ____Args = new UPnPArgument[2]
			{
				new UPnPArgument("PhoneNumber", PhoneNumber),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactByPhoneNumber", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactByPhoneNumber), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactByPhoneNumber));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_GetContactByPhoneNumber(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactByPhoneNumber.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByPhoneNumber)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByPhoneNumber_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the number is echoed and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_GetContactByPhoneNumber(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactByPhoneNumber)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactByPhoneNumber_Event.Fire(this, (string)Args[0].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactGroup method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="StartingIndex">The input value of type uint, passed to GetContactGroup. A_ARG_TYPE_Index is relatedto this type.</param>
		/// <param name="RequestedCount">The input value of type uint, passed to GetContactGroup. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactGroup. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <param name="NumberReturned">The resulting output value of type uint, returned by GetContactGroup. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="TotalMatches">The resulting output value of type uint, returned by GetContactGroup. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactGroup(uint StartingIndex, uint RequestedCount, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// The paging inputs come first, then Result and the two counts, in the same shape as
			// GetContactAccount.
			UPnPArgument[] ____Args = new UPnPArgument[5]
			{
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("GetContactGroup", ____Args);
			StartingIndex = (uint)____Args[0].DataValue;
			RequestedCount = (uint)____Args[1].DataValue;
			// Result is at index 2, after the two paging inputs.
			Result = (string)____Args[2].DataValue;
			// The counts are unboxed as uint and throw if the seed string was left in place.
			NumberReturned = (uint)____Args[3].DataValue;
			TotalMatches = (uint)____Args[4].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactGroup method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactGroup(uint StartingIndex, uint RequestedCount, object _Tag, Delegate_OnResult_GetContactGroup _Callback)">the function prototype
		/// GetContactGroup(StartingIndex,RequestedCount,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactGroup">OnResult_GetContactGroup</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactGroup(uint StartingIndex, uint RequestedCount)
		{
			// Null tag and callback send the reply to OnResult_GetContactGroup.
			GetContactGroup(StartingIndex, RequestedCount, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactGroup method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactGroup(uint StartingIndex, uint RequestedCount, object _Tag, Delegate_OnResult_GetContactGroup _Callback)">the function prototype
		/// GetContactGroup(StartingIndex,RequestedCount,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactGroup">OnResult_GetContactGroup</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactGroup">GetContactGroup Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactGroup response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactGroup">GetContactGroup Callback Delegate</see></param>
		public void GetContactGroup(uint StartingIndex, uint RequestedCount, object _Tag, Delegate_OnResult_GetContactGroup _Callback)
		{
			// This must stay in the same order as Sync_GetContactGroup and the sink indices.
			UPnPArgument[] ____Args = new UPnPArgument[5]
			{
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactGroup", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactGroup), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactGroup));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_GetContactGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactGroup.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactGroup_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (uint)Args[3].DataValue, (uint)Args[4].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the paging inputs are echoed, and Result and both counts are fresh defaults.
		/// </summary>
		private void Error_Sink_GetContactGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactGroup_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the GetContactGroupbyAccount method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="StartingIndex">The input value of type uint, passed to GetContactGroupbyAccount. A_ARG_TYPE_Index is relatedto this type.</param>
		/// <param name="RequestedCount">The input value of type uint, passed to GetContactGroupbyAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="Account">The input value of type string, passed to GetContactGroupbyAccount. A_ARG_TYPE_Account is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by GetContactGroupbyAccount. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <param name="NumberReturned">The resulting output value of type uint, returned by GetContactGroupbyAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <param name="TotalMatches">The resulting output value of type uint, returned by GetContactGroupbyAccount. A_ARG_TYPE_Count is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_GetContactGroupbyAccount(uint StartingIndex, uint RequestedCount, string Account, out string Result, out uint NumberReturned, out uint TotalMatches)
		{
			// Unlike the other account lookup, the paging inputs come before Account here, so
			// Account is slot 2 and Result is slot 3. Keep the reads and sink casts aligned with
			// this order.
			UPnPArgument[] ____Args = new UPnPArgument[6]
			{
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("Account", Account),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("GetContactGroupbyAccount", ____Args);
			StartingIndex = (uint)____Args[0].DataValue;
			RequestedCount = (uint)____Args[1].DataValue;
			Account = (string)____Args[2].DataValue;
			// Result is at index 3 because three inputs precede it.
			Result = (string)____Args[3].DataValue;
			// The counts at indices 4 and 5 are unboxed as uint.
			NumberReturned = (uint)____Args[4].DataValue;
			TotalMatches = (uint)____Args[5].DataValue;
		}
		/// <summary>
		/// This function evokes the GetContactGroupbyAccount method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactGroupbyAccount">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactGroupbyAccount(uint StartingIndex, uint RequestedCount, string Account, object _Tag, Delegate_OnResult_GetContactGroupbyAccount _Callback)">the function prototype
		/// GetContactGroupbyAccount(StartingIndex,RequestedCount,Account,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactGroupbyAccount">OnResult_GetContactGroupbyAccount</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void GetContactGroupbyAccount(uint StartingIndex, uint RequestedCount, string Account)
		{
			// Null tag and callback send the reply to OnResult_GetContactGroupbyAccount.
			GetContactGroupbyAccount(StartingIndex, RequestedCount, Account, null, null);
		}
		/// <summary>
		/// This function evokes the GetContactGroupbyAccount method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_GetContactGroupbyAccount">OnResult</see> event, or your
		/// specified callback (See <see cref="GetContactGroupbyAccount(uint StartingIndex, uint RequestedCount, string Account, object _Tag, Delegate_OnResult_GetContactGroupbyAccount _Callback)">the function prototype
		/// GetContactGroupbyAccount(StartingIndex,RequestedCount,Account,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_GetContactGroupbyAccount">OnResult_GetContactGroupbyAccount</see>), but never both.
		/// See <see cref="Delegate_OnResult_GetContactGroupbyAccount">GetContactGroupbyAccount Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the GetContactGroupbyAccount response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_GetContactGroupbyAccount">GetContactGroupbyAccount Callback Delegate</see></param>
		public void GetContactGroupbyAccount(uint StartingIndex, uint RequestedCount, string Account, object _Tag, Delegate_OnResult_GetContactGroupbyAccount _Callback)
		{
			// This must stay in the same order as Sync_GetContactGroupbyAccount and the sink
			// indices 0 to 5.
			UPnPArgument[] ____Args = new UPnPArgument[6]
			{
				new UPnPArgument("StartingIndex", StartingIndex),
				new UPnPArgument("RequestedCount", RequestedCount),
				new UPnPArgument("Account", Account),
				new UPnPArgument("Result", ""),
				new UPnPArgument("NumberReturned", ""),
				new UPnPArgument("TotalMatches", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("GetContactGroupbyAccount", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_GetContactGroupbyAccount), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_GetContactGroupbyAccount));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_GetContactGroupbyAccount(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in GetContactGroupbyAccount.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactGroupbyAccount)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (string)Args[3].DataValue, (uint)Args[4].DataValue, (uint)Args[5].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactGroupbyAccount_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (string)Args[3].DataValue, (uint)Args[4].DataValue, (uint)Args[5].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error all three inputs are echoed, and Result and both counts are fresh defaults.
		/// </summary>
		private void Error_Sink_GetContactGroupbyAccount(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_GetContactGroupbyAccount)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_GetContactGroupbyAccount_Event.Fire(this, (uint)Args[0].DataValue, (uint)Args[1].DataValue, (string)Args[2].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), (uint)UPnPService.CreateObjectInstance(typeof(uint), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the SetContactAvatarData method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="ContactId">The input value of type uint, passed to SetContactAvatarData. A_ARG_TYPE_ContactId is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by SetContactAvatarData. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_SetContactAvatarData(uint ContactId, byte[] AvatarData, out string Result)
		{
			// The id and the raw image bytes come first and Result third. The array is handed over
			// as given; nothing here copies or checks its length.
			UPnPArgument[] ____Args = new UPnPArgument[3]
			{
				new UPnPArgument("ContactId", ContactId),
				new UPnPArgument("AvatarData", AvatarData),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("SetContactAvatarData", ____Args);
			ContactId = (uint)____Args[0].DataValue;
			AvatarData = (byte[])____Args[1].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[2].DataValue;
		}
		/// <summary>
		/// This function evokes the SetContactAvatarData method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_SetContactAvatarData">OnResult</see> event, or your
		/// specified callback (See <see cref="SetContactAvatarData(uint ContactId, byte[] AvatarData, object _Tag, Delegate_OnResult_SetContactAvatarData _Callback)">the function prototype
		/// SetContactAvatarData(ContactId,AvatarData,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_SetContactAvatarData">OnResult_SetContactAvatarData</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void SetContactAvatarData(uint ContactId, byte[] AvatarData)
		{
			// Null tag and callback send the reply to OnResult_SetContactAvatarData.
			SetContactAvatarData(ContactId, AvatarData, null, null);
		}
		/// <summary>
		/// This function evokes the SetContactAvatarData method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_SetContactAvatarData">OnResult</see> event, or your
		/// specified callback (See <see cref="SetContactAvatarData(uint ContactId, byte[] AvatarData, object _Tag, Delegate_OnResult_SetContactAvatarData _Callback)">the function prototype
		/// SetContactAvatarData(ContactId,AvatarData,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_SetContactAvatarData">OnResult_SetContactAvatarData</see>), but never both.
		/// See <see cref="Delegate_OnResult_SetContactAvatarData">SetContactAvatarData Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the SetContactAvatarData response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_SetContactAvatarData">SetContactAvatarData Callback Delegate</see></param>
		public void SetContactAvatarData(uint ContactId, byte[] AvatarData, object _Tag, Delegate_OnResult_SetContactAvatarData _Callback)
		{
			// This must stay in the same order as Sync_SetContactAvatarData and the sink indices.
			UPnPArgument[] ____Args = new UPnPArgument[3]
			{
				new UPnPArgument("ContactId", ContactId),
				new UPnPArgument("AvatarData", AvatarData),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("SetContactAvatarData", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_SetContactAvatarData), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_SetContactAvatarData));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack. The byte array from slot 1 is passed on
		/// to the receiver.
		/// </summary>
		private void Sink_SetContactAvatarData(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in SetContactAvatarData.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_SetContactAvatarData)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (byte[])Args[1].DataValue, (string)Args[2].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_SetContactAvatarData_Event.Fire(this, (uint)Args[0].DataValue, (byte[])Args[1].DataValue, (string)Args[2].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error both the id and the bytes are echoed, and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_SetContactAvatarData(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_SetContactAvatarData)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (byte[])Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_SetContactAvatarData_Event.Fire(this, (uint)Args[0].DataValue, (byte[])Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the UpdateContact method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="OldContact">The input value of type string, passed to UpdateContact. A_ARG_TYPE_Contact is relatedto this type.</param>
		/// <param name="NewContact">The input value of type string, passed to UpdateContact. A_ARG_TYPE_Contact is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type int, returned by UpdateContact. A_ARG_TYPE_Index is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_UpdateContact(string OldContact, string NewContact, out int Result)
		{
			// The old and new contact strings are inputs 0 and 1. The output at slot 2 is an int
			// here, unlike the string Result of every other action.
			UPnPArgument[] ____Args = new UPnPArgument[3]
			{
				new UPnPArgument("OldContact", OldContact),
				new UPnPArgument("NewContact", NewContact),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("UpdateContact", ____Args);
			OldContact = (string)____Args[0].DataValue;
			NewContact = (string)____Args[1].DataValue;
			// Result is unboxed as int, so the service must have replaced the empty-string seed
			// with a boxed int, or this cast throws.
			Result = (int)____Args[2].DataValue;
		}
		/// <summary>
		/// This function evokes the UpdateContact method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_UpdateContact">OnResult</see> event, or your
		/// specified callback (See <see cref="UpdateContact(string OldContact, string NewContact, object _Tag, Delegate_OnResult_UpdateContact _Callback)">the function prototype
		/// UpdateContact(OldContact,NewContact,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_UpdateContact">OnResult_UpdateContact</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void UpdateContact(string OldContact, string NewContact)
		{
			// Null tag and callback send the reply to OnResult_UpdateContact.
			UpdateContact(OldContact, NewContact, null, null);
		}
		/// <summary>
		/// This function evokes the UpdateContact method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_UpdateContact">OnResult</see> event, or your
		/// specified callback (See <see cref="UpdateContact(string OldContact, string NewContact, object _Tag, Delegate_OnResult_UpdateContact _Callback)">the function prototype
		/// UpdateContact(OldContact,NewContact,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_UpdateContact">OnResult_UpdateContact</see>), but never both.
		/// See <see cref="Delegate_OnResult_UpdateContact">UpdateContact Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the UpdateContact response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_UpdateContact">UpdateContact Callback Delegate</see></param>
		public void UpdateContact(string OldContact, string NewContact, object _Tag, Delegate_OnResult_UpdateContact _Callback)
		{
			// This must stay in the same order as Sync_UpdateContact and the sink indices.
			UPnPArgument[] ____Args = new UPnPArgument[3]
			{
				new UPnPArgument("OldContact", OldContact),
				new UPnPArgument("NewContact", NewContact),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("UpdateContact", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_UpdateContact), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_UpdateContact));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack; slot 2 is unboxed as int, matching the
		/// delegate.
		/// </summary>
		private void Sink_UpdateContact(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in UpdateContact.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_UpdateContact)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, (int)Args[2].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_UpdateContact_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (int)Args[2].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error both contact strings are echoed and Result is a default int (0), so check e
		/// before trusting Result.
		/// </summary>
		private void Error_Sink_UpdateContact(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_UpdateContact)state[1])((CpX_SM_ContactService)this, (string)Args[0].DataValue, (string)Args[1].DataValue, (int)UPnPService.CreateObjectInstance(typeof(int), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_UpdateContact_Event.Fire(this, (string)Args[0].DataValue, (string)Args[1].DataValue, (int)UPnPService.CreateObjectInstance(typeof(int), null), e, state[0]);
			}
		}

		/// <summary>
		/// This function evokes the UpdateGroup method <b>synchronously</b>.
		/// <para><b>Thread Safety: This method is not synchronized.</b></para>
		/// </summary>
		/// <param name="GroupId">The input value of type uint, passed to UpdateGroup. A_ARG_TYPE_GroupId is relatedto this type.</param>
		/// <param name="GroupName">The input value of type string, passed to UpdateGroup. A_ARG_TYPE_GroupName is relatedto this type.</param>
		/// <param name="Result">The resulting output value of type string, returned by UpdateGroup. A_ARG_TYPE_Result is relatedto this type.</param>
		/// <exception cref="UPnPInvokeException">
		/// If the method invocation failed, this exception is thrown with the appropriate error code set.
		/// </exception>
		public void Sync_UpdateGroup(uint GroupId, string GroupName, out string Result)
		{
			// GroupId (uint) and the new name are the inputs and Result comes third.
			UPnPArgument[] ____Args = new UPnPArgument[3]
			{
				new UPnPArgument("GroupId", GroupId),
				new UPnPArgument("GroupName", GroupName),
				new UPnPArgument("Result", ""),
			};
			// Throws UPnPInvokeException on failure.
			_S.InvokeSync("UpdateGroup", ____Args);
			GroupId = (uint)____Args[0].DataValue;
			GroupName = (string)____Args[1].DataValue;
			// The cast to string passes null through.
			Result = (string)____Args[2].DataValue;
		}
		/// <summary>
		/// This function evokes the UpdateGroup method <b>asynchronously</b>.
		/// <para>When the function completes, it will fire a <see cref="OnResult_UpdateGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="UpdateGroup(uint GroupId, string GroupName, object _Tag, Delegate_OnResult_UpdateGroup _Callback)">the function prototype
		/// UpdateGroup(GroupId,GroupName,_Tag,_Callback</see>) with the argumentsoutput of the method. (Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_UpdateGroup">OnResult_UpdateGroup</see>), but never both.
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		public void UpdateGroup(uint GroupId, string GroupName)
		{
			// Null tag and callback send the reply to OnResult_UpdateGroup.
			UpdateGroup(GroupId, GroupName, null, null);
		}
		/// <summary>
		/// This function evokes the UpdateGroup method
		/// <b>asynchronously</b>, and associates a user defined custom data variable for reentrance purposes.
		/// <para>When the function completes, it will fire a <see cref="OnResult_UpdateGroup">OnResult</see> event, or your
		/// specified callback (See <see cref="UpdateGroup(uint GroupId, string GroupName, object _Tag, Delegate_OnResult_UpdateGroup _Callback)">the function prototype
		/// UpdateGroup(GroupId,GroupName,_Tag,_Callback</see>) with the arguments, plus the user defined data. 
		/// Pass null for the callback parameter, if you
		/// want to use and OnResult delegate, or assigned your sink <see cref="OnResult_UpdateGroup">OnResult_UpdateGroup</see>), but never both.
		/// See <see cref="Delegate_OnResult_UpdateGroup">UpdateGroup Callback Delegate</see>
		/// </para>
		/// <para><b>Thread Safety: Forked UPnP Thread. Not Synchronized. Use Lock(this) if needed</b></para>
		/// </summary>
		/// <param name="_Tag">User defined data.</param>
		/// <param name="_Callback">User defined Callback delegate to receive the UpdateGroup response, or null if you would prefer to assign the
		/// event sink before calling this function. See <see cref="Delegate_OnResult_UpdateGroup">UpdateGroup Callback Delegate</see></param>
		public void UpdateGroup(uint GroupId, string GroupName, object _Tag, Delegate_OnResult_UpdateGroup _Callback)
		{
			// This must stay in the same order and types as Sync_UpdateGroup.
			UPnPArgument[] ____Args = new UPnPArgument[3]
			{
				new UPnPArgument("GroupId", GroupId),
				new UPnPArgument("GroupName", GroupName),
				new UPnPArgument("Result", ""),
			};
			// The state array is {_Tag, _Callback}, indexed by position in the sinks.
			_S.InvokeAsync("UpdateGroup", ____Args, new object[2]{_Tag, _Callback}, new UPnPService.UPnPServiceInvokeHandler(Sink_UpdateGroup), new UPnPService.UPnPServiceInvokeErrorHandler(Error_Sink_UpdateGroup));
		}
		/// <summary>
		/// This runs on the reply thread of the UPnP stack.
		/// </summary>
		private void Sink_UpdateGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, Object RetVal, object _Tag)
		{
			// This expects the array built in UpdateGroup.
			object[] state = (object[])_Tag;
			// A callback, when given, takes the place of the event.
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_UpdateGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (string)Args[1].DataValue, (string)Args[2].DataValue, null, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_UpdateGroup_Event.Fire(this, (uint)Args[0].DataValue, (string)Args[1].DataValue, (string)Args[2].DataValue, null, state[0]);
			}
		}
		/// <summary>
		/// On error the id and name are echoed and Result is a fresh default string.
		/// </summary>
		private void Error_Sink_UpdateGroup(UPnPService sender, string MethodName, UPnPArgument[] Args, UPnPInvokeException e, object _Tag)
		{
			// Same state layout as in the success sink.
			object[] state = (object[])_Tag;
			if (state[1] != null)
			{
				// User defined Callback Function
				((Delegate_OnResult_UpdateGroup)state[1])((CpX_SM_ContactService)this, (uint)Args[0].DataValue, (string)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
			else
			{
				// OnResult Event
				OnResult_UpdateGroup_Event.Fire(this, (uint)Args[0].DataValue, (string)Args[1].DataValue, (string)UPnPService.CreateObjectInstance(typeof(string), null), e, state[0]);
			}
		}
	}
}

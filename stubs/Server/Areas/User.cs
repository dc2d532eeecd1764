// Stand-in for the company's server (not part of the sources): the user area's commands and
// synchronize key, over the tables of user.sql: expenses (EXPENSES, createExpense, updateExpense,
// removeExpenseAttachment), info alerts (markAlertAsRead, getMLogisticsAlertsAttachById), personal
// texts (addPersonalText, updatePersonalText, removePersonalText) and notifications
// (setNotificationMessagesStatus).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace Server
{
	public static class User
	{
		/// <summary>Class id of the expense attachments' query streams.</summary>
		private const int ExpenseAttachmentStreamCid = 10300;

		/// <summary>Class id of a personal text.</summary>
		private const int PersonalTextCid = 10050;

		#region Expenses

		/// <summary>
		/// The user's expenses whose day lies in the request's window, each with the hash of its
		/// content: an expense the client holds with that hash is left out, one it holds that is gone
		/// (or out of the window) is answered as deleted.
		/// </summary>
		[Sync("EXPENSES")]
		private static MSyncResult Expenses(Call call, MSyncRequest request)
		{
			var window = request as MExpenseSyncRequest;
			var held = (request.SyncList ?? new List<MSyncRequestObject>()).GroupBy(o => o.Id).ToDictionary(g => g.Key, g => g.First().Hash);
			var expenses = call.Store.Rows("select id from expenses where username = @username and (@begin is null or begin_date >= @begin) and (@end is null or begin_date <= @end) order by begin_date",
					new { username = call.User, begin = window?.Begin, end = window?.End })
				.Select(r => Expense(call.Store, (long)r["id"])).ToList();
			var list = new List<MSyncObject>();
			foreach (var expense in expenses)
			{
				var hash = Hash(expense);
				if (!held.TryGetValue(expense.Id, out var known) || known != hash)
					list.Add(new MSyncObject { Id = expense.Id, Hash = hash, Value = expense });
			}
			list.AddRange(held.Keys.Where(id => expenses.All(e => e.Id != id)).Select(id => new MSyncObject { Id = id, Deleted = true }));
			return new MSyncResult { SyncList = list, LastSyncDate = DateTime.Now };
		}

		/// <summary>A new expense of the user; its attachments are the temporary attachments the client uploaded (by client id).</summary>
		[Command("createExpense")]
		private static object CreateExpense(Call call)
		{
			var expense = call.Param<MExpense>(0);
			var type = Checked(call.Store, expense);
			var id = Convert.ToInt64(call.Store.Scalar("select coalesce(max(id), 5000) + 1 from expenses"));
			call.Store.Execute("insert into expenses (id, username, begin_date, exp_type, exp_name, amount, unit, comment, approval_status, editable, created, changed) "
				+ "values (@id, @username, @begin, @type, @name, @amount, @unit, @comment, 0, 1, @now, @now)",
				new { id, username = call.User, begin = expense.Begin, type = expense.ExpType, name = type["name"], amount = expense.Amount.Trim(), unit = string.IsNullOrEmpty(expense.Unit) ? type["unit"] : expense.Unit, comment = expense.Comment, now = DateTime.Now });
			AddAttachments(call.Store, id, expense.Attachments);
			return Expense(call.Store, id);
		}

		/// <summary>Changes an expense of the user that is still editable; new attachments are added as at creation.</summary>
		[Command("updateExpense")]
		private static object UpdateExpense(Call call)
		{
			var expense = call.Param<MExpense>(0);
			var stored = call.Store.Rows("select editable from expenses where id = @id and username = @username", new { id = expense.Id, username = call.User }).FirstOrDefault();
			if (stored == null)
				throw new Failure("Unknown expense " + expense.Id);
			if ((long)stored["editable"] == 0)
				throw new Failure("The expense " + expense.Id + " is decided and can no longer be changed");
			var type = Checked(call.Store, expense);
			call.Store.Execute("update expenses set begin_date = @begin, exp_type = @type, exp_name = @name, amount = @amount, unit = @unit, comment = @comment, changed = @now where id = @id",
				new { id = expense.Id, begin = expense.Begin, type = expense.ExpType, name = type["name"], amount = expense.Amount.Trim(), unit = string.IsNullOrEmpty(expense.Unit) ? type["unit"] : expense.Unit, comment = expense.Comment, now = DateTime.Now });
			AddAttachments(call.Store, expense.Id, expense.Attachments);
			return Expense(call.Store, expense.Id);
		}

		/// <summary>Removes an attachment of an expense of the user (expenseId, attachmentId, client query stream hid).</summary>
		[Command("removeExpenseAttachment")]
		private static object RemoveExpenseAttachment(Call call)
		{
			var removed = call.Store.Execute("update expense_attachments set removed = @now where id = @id and expense_id = @expense and removed is null "
				+ "and expense_id in (select id from expenses where username = @username)",
				new { id = call.Param<long>(1), expense = call.Param<int>(0), username = call.User, now = DateTime.Now });
			if (removed == 0)
				throw new Failure("Unknown attachment " + call.Param<long>(1) + " of the expense " + call.Param<int>(0));
			call.Store.Execute("update expenses set changed = @now where id = @expense", new { expense = call.Param<int>(0), now = DateTime.Now });
			return null;
		}

		/// <summary>The server's checks of an expense: a known type, a day, an amount that is a number (the type's fixed amount where it has one).</summary>
		private static Dictionary<string, object> Checked(Store store, MExpense expense)
		{
			var type = store.Rows("select name, unit, fixed_amount from expense_types where code = @code", new { code = expense.ExpType }).FirstOrDefault();
			if (type == null)
				throw new Failure("Unknown expense type " + expense.ExpType);
			if (expense.Begin == null)
				throw new Failure("The expense has no date");
			if (!decimal.TryParse((expense.Amount ?? "").Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
				throw new Failure("The expense has no amount");
			if (type["fixed_amount"] is string fixedAmount && decimal.Parse(fixedAmount, CultureInfo.InvariantCulture) != amount)
				throw new Failure("The amount of " + type["name"] + " is " + fixedAmount);
			return type;
		}

		private static void AddAttachments(Store store, long expenseId, IEnumerable<MAttachment> attachments)
		{
			// New attachments are those of a (negative) client id; one the expense holds already is not added twice.
			foreach (var attachment in (attachments ?? Enumerable.Empty<MAttachment>()).Where(a => a.Id < 0))
			{
				var clientId = attachment.TempAttachClientId ?? attachment.Id;
				if (store.Scalar("select 1 from expense_attachments where expense_id = @expense and client_id = @client", new { expense = expenseId, client = clientId }) != null)
					continue;
				store.Execute("insert into expense_attachments (expense_id, client_id, name, filename, file_extension, hid, created) values (@expense, @client, @name, @filename, @ext, @hid, @now)",
					new { expense = expenseId, client = clientId, name = attachment.Name, filename = attachment.Filename, ext = attachment.FileExtension, hid = "tmp:" + clientId, now = DateTime.Now });
			}
		}

		/// <summary>An expense as the client reads it, with its attachments (without bodies: the client fetches them through their query stream).</summary>
		private static MExpense Expense(Store store, long id)
		{
			var row = store.Rows("select * from expenses where id = @id", new { id }).Single();
			var attachments = store.Rows("select * from expense_attachments where expense_id = @id and removed is null order by id", new { id }).Select(a => new MAttachment
			{
				Id = (int)(long)a["id"],
				OwnerId = (int)id,
				Name = (string)a["name"],
				Filename = (string)a["filename"],
				FileExtension = (string)a["file_extension"],
				ClientQueryStreamCid = ExpenseAttachmentStreamCid,
				ClientQueryStreamHID = (string)a["hid"],
				CreateDate = Store.Date(a["created"])
			}).ToList();
			return new MExpense
			{
				Id = (int)id,
				Begin = Store.Date(row["begin_date"]),
				ExpType = (string)row["exp_type"],
				ExpName = (string)row["exp_name"],
				Amount = (string)row["amount"],
				Unit = (string)row["unit"],
				Comment = (string)row["comment"],
				ApprovalStatus = (int)(long)row["approval_status"],
				Editable = (long)row["editable"] != 0,
				AttachmentPresent = attachments.Count > 0,
				Attachments = attachments
			};
		}

		/// <summary>
		/// The hash of an expense as the server sends it: the Java CRC32 of its fields in the order
		/// that the client hashes an expense it stores (ExpenseStorage), so that an expense the client
		/// holds unchanged, also one it created, is not sent again. Empty texts are left out.
		/// </summary>
		private static long Hash(MExpense expense)
		{
			var hasher = new JavaCompatibleCrc32Writer();
			hasher.Update(expense.Id);
			hasher.Update(expense.ApprovalStatus);
			foreach (var text in new[] { expense.Amount, expense.Unit, expense.ExpName, expense.ExpType })
				if (!string.IsNullOrEmpty(text))
					hasher.Update(text);
			if (!string.IsNullOrEmpty(expense.Comment))
				hasher.Update(expense.Comment.Trim());
			hasher.Update((object)expense.Begin);
			hasher.Update(expense.AttachmentPresent);
			foreach (var attachment in expense.Attachments)
			{
				hasher.Update(attachment.Id);
				hasher.Update(attachment.PathURL);
			}
			return (long)hasher.Value;
		}

		#endregion

		#region Info alerts

		/// <summary>Marks an alert read for the user (alertId).</summary>
		[Command("markAlertAsRead")]
		private static object MarkAlertAsRead(Call call)
		{
			var id = call.Param<long>(0);
			if (call.Store.Scalar("select 1 from alerts where id = @id", new { id }) == null)
				throw new Failure("Unknown alert " + id);
			if (call.Store.Scalar("select 1 from alert_reads where alert_id = @id and username = @username", new { id, username = call.User }) == null)
				call.Store.Execute("insert into alert_reads (alert_id, username, read_at) values (@id, @username, @now)", new { id, username = call.User, now = DateTime.Now });
			return null;
		}

		/// <summary>An attachment of an alert with its body (attachId).</summary>
		[Command("getMLogisticsAlertsAttachById")]
		private static object GetMLogisticsAlertsAttachById(Call call)
		{
			var row = call.Store.Rows("select * from alert_attachments where id = @id", new { id = call.Param<long>(0) }).FirstOrDefault();
			if (row == null)
				throw new Failure("Unknown alert attachment " + call.Param<long>(0));
			return new MMlogisticsAlertAttach
			{
				Id = (int)(long)row["id"],
				Cid = (int)(long)row["cid"],
				Name = (string)row["name"],
				PathUrl = (string)row["path_url"],
				Type = (int)(long)row["type"],
				Body = (byte[])row["body"]
			};
		}

		#endregion

		#region Personal texts

		/// <summary>
		/// Adds a personal text of the user (groupName, name, description, motId): the name must be
		/// new in the group. The answer carries the client's temporary id (motId); a repeated add of
		/// the same motId is answered with the text it added.
		/// </summary>
		[Command("addPersonalText")]
		private static object AddPersonalText(Call call)
		{
			string group = call.Param<string>(0), name = call.Param<string>(1), value = call.Param<string>(2);
			var motId = call.Param<int>(3);
			var id = call.Store.Scalar("select id from personal_texts where username = @username and mot_id = @motId", new { username = call.User, motId });
			if (id == null)
			{
				if (string.IsNullOrWhiteSpace(name))
					throw new Failure("The personal text has no name");
				if (call.Store.Scalar("select 1 from personal_texts where username = @username and group_name = @group and name = @name", new { username = call.User, group, name }) != null)
					throw new Failure("Name already exists, please change name.");
				call.Store.Execute("insert into personal_texts (username, group_name, name, value, mot_id, created, changed) values (@username, @group, @name, @value, @motId, @now, @now)",
					new { username = call.User, group, name, value, motId, now = DateTime.Now });
				id = call.Store.Scalar("select id from personal_texts where username = @username and mot_id = @motId", new { username = call.User, motId });
			}
			var row = call.Store.Rows("select * from personal_texts where id = @id", new { id }).Single();
			return new MPersonalText { Id = (int)(long)row["id"], Cid = PersonalTextCid, GroupName = (string)row["group_name"], Name = (string)row["name"], Value = (string)row["value"], MotId = motId };
		}

		/// <summary>Changes name and text of a personal text of the user (id, name, description).</summary>
		[Command("updatePersonalText")]
		private static object UpdatePersonalText(Call call)
		{
			var id = call.Param<int>(0);
			var row = call.Store.Rows("select group_name from personal_texts where id = @id and username = @username", new { id, username = call.User }).FirstOrDefault();
			if (row == null)
				throw new Failure("Unknown personal text " + id);
			if (call.Store.Scalar("select 1 from personal_texts where username = @username and group_name = @group and name = @name and id <> @id",
				new { username = call.User, group = row["group_name"], name = call.Param<string>(1), id }) != null)
				throw new Failure("Name already exists, please change name.");
			call.Store.Execute("update personal_texts set name = @name, value = @value, changed = @now where id = @id",
				new { id, name = call.Param<string>(1), value = call.Param<string>(2), now = DateTime.Now });
			return null;
		}

		/// <summary>Removes a personal text of the user (id).</summary>
		[Command("removePersonalText")]
		private static object RemovePersonalText(Call call)
		{
			if (call.Store.Execute("delete from personal_texts where id = @id and username = @username", new { id = call.Param<int>(0), username = call.User }) == 0)
				throw new Failure("Unknown personal text " + call.Param<int>(0));
			return null;
		}

		#endregion

		#region Notifications

		/// <summary>Sets the status of notifications of the user (ids, status, timestamp of the change on the device).</summary>
		[Command("setNotificationMessagesStatus")]
		private static object SetNotificationMessagesStatus(Call call)
		{
			var status = call.Param<int>(1);
			if (status != 10 && status != 20 && status != 30)
				throw new Failure("Unknown notification status " + status);
			var changed = call.Param<DateTime?>(2) ?? DateTime.Now;
			foreach (var id in ((IEnumerable)call[0] ?? new object[0]).Cast<object>().Where(i => i != null))
				call.Store.Execute("update user_notifications set status = @status, status_changed = @changed where id = @id and username = @username",
					new { id = Convert.ToInt64(id), status, changed, username = call.User });
			return null;
		}

		#endregion
	}
}

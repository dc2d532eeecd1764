/*
 * Holds one expense as a bindable IBean whose setters notify through SetProperty. Clone hands back
 * an independent copy built by Cloner.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Utilities;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// An expense of the resource (name, type, amount and unit) on a day, with its receipts as
    /// attachments; ApprovalStatus holds an ApprovalStatusType value.
    /// </summary>
    public class MExpense : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MExpense";
        }

        private int _Id;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        private DateTime? _Begin;

        public DateTime? Begin
        {
            get => _Begin;
            set => SetProperty(ref _Begin, value);
        }

        /// <summary>
        /// ExpName and ExpType are free strings, and the class does no lookup or validation of
        /// either.
        /// </summary>
        private string _ExpName;

        public string ExpName
        {
            get => _ExpName;
            set => SetProperty(ref _ExpName, value);
        }

        private string _ExpType;

        public string ExpType
        {
            get => _ExpType;
            set => SetProperty(ref _ExpType, value);
        }

        /// <summary>
        /// The amount is a string rather than a number, so no parsing or rounding happens in this
        /// class.
        /// </summary>
        private string _Amount;

        public string Amount
        {
            get => _Amount;
            set => SetProperty(ref _Amount, value);
        }

        private string _Unit;

        public string Unit
        {
            get => _Unit;
            set => SetProperty(ref _Unit, value);
        }

        private string _Comment;

        public string Comment
        {
            get => _Comment;
            set => SetProperty(ref _Comment, value);
        }

        /// <summary>
        /// Stored as an int, and zero is the default for a new expense.
        /// </summary>
        private int _ApprovalStatus;

        public int ApprovalStatus
        {
            get => _ApprovalStatus;
            set => SetProperty(ref _ApprovalStatus, value);
        }

        private bool _Editable;

        /// <summary>
        /// The server still accepts changes of the expense.
        /// </summary>
        public bool Editable
        {
            get => _Editable;
            set => SetProperty(ref _Editable, value);
        }

        /// <summary>
        /// A flag of its own rather than one computed from Attachments, so the two can disagree,
        /// for example true while Attachments is still null.
        /// </summary>
        private bool _AttachmentPresent;

        public bool AttachmentPresent
        {
            get => _AttachmentPresent;
            set => SetProperty(ref _AttachmentPresent, value);
        }

        /// <summary>
        /// Null until assigned, and changes inside the list raise no notification.
        /// </summary>
        private List<MAttachment> _Attachments;

        public List<MAttachment> Attachments
        {
            get => _Attachments;
            set => SetProperty(ref _Attachments, value);
        }

        /// <summary>
        /// A deep copy, attachments included.
        /// </summary>
        public MExpense Clone()
        {
            // Copying is done by Cloner.Clone on this instance. The result is a separate object,
            // so editing it leaves this expense unchanged.
            return Cloner.Clone(this);
        }
    }
}

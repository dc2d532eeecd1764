namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// Codes of the contact types of a task (MTaskContact.ContactType; their labels come from the
    /// TASK_CONTACT_TYPE list of values): the customer, the invoice address, the owner and the
    /// caretaker of the object.
    /// </summary>
    public static class MContactType
    {
        public const int CustomerContact = 10;
        public const int InvoiceAddress = 20;
        public const int OwnerContact = 30;
        public const int CaretakerContact = 40;
    }
}

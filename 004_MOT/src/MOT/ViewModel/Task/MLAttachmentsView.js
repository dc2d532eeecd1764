// Script of the MLAttachmentsView page (MLAttachmentsView.SetJSFilePath), put before the page's view model is created.
// The other bindings bind to the members of its view model (MLAttachmentsViewModel); the rows are attachments (MAttachment).

// Class of an attachment's icon: a link for URL attachments (AttachmentType.URL = 30), else after
// the file extension.
function getIcon(attachment) {
    var extension = (ko.unwrap(attachment.FileExtension) || '').replace('.', '').toLowerCase();
    var icon = 'file-invoice';
    if (ko.unwrap(attachment.AttachmentType) == 30)
        icon = 'link';
    else if (extension === 'pdf')
        icon = 'file-pdf';
    else if (['jpg', 'jpeg', 'png', 'gif', 'bmp'].indexOf(extension) >= 0)
        icon = 'image';
    return 'lo-icon ' + icon;
}

// Shown name of an attachment: its name with the file extension, where the name lacks it
// (not for URL and voice attachments, AttachmentType 30 and 40).
function getName(attachment) {
    var name = ko.unwrap(attachment.Name) || '';
    var extension = (ko.unwrap(attachment.FileExtension) || '').replace('.', '');
    var type = ko.unwrap(attachment.AttachmentType);
    if (!extension || type == 30 || type == 40 || name.toLowerCase().endsWith('.' + extension.toLowerCase()))
        return name;
    return name + '.' + extension;
}

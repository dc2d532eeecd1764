/*
 * Named string-to-string dictionary type that adds no members to Dictionary<String, String>.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Storage.OM;
using MOT.Communication.Datatypes;
using MOT.ViewModel.Attachment;
using XApplication = EvviRel.AppBase.X.XApplication;
using MOT.Storage;
using MOT.ViewModel.Task;

namespace EvveTra.ViewModel.Task
{
    public class EvveTraThunbsDictionary : Dictionary<String, String>
    {
    }
}

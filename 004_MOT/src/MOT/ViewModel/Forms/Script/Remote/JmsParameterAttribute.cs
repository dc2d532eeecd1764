/*
 * Marks a property with the key it carries in the server JSON; JmsContractResolver reads JavaName.
 */
using System;

namespace MOT.ViewModel.Forms.Script.Remote
{

    [AttributeUsage(AttributeTargets.Property)]
    public class JmsParameterAttribute : Attribute
    {

        public string JavaName { get; private set; }

        public JmsParameterAttribute(string javaName)
        {
            JavaName = javaName;
        }

    }

}

using System;

namespace MOT.Communication.jms
{
    /// <summary>
    /// A JMS message holds an entity that can't be turned into a bean.
    /// </summary>
    public class JmsEntityException : Exception
    {
        public JmsEntityException(string message)
            : base(message)
        {
        }
    }
}

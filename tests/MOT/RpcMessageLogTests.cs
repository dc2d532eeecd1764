using System.Collections.Generic;
using MOT.Communication.Datatypes;
using Xunit;

namespace Tests.MOT
{
    public class RpcMessageLogTests
    {
        // Every message the CommunicationManager queues is logged through ToString; the user's
        // password and session token, and the arguments of a password change, stay out of the log.
        [Fact]
        public void LoggedMessageHidesPasswordsAndTokens()
        {
            var login = new MRpcMessage
            {
                MethodName = "doLogin",
                MsgCounter = 7,
                ParamList = new List<object> { new MUserInfo { Username = "tech1", Password = "s3cret", SessionToken = "tok-42" } }
            };
            string logged = login.ToString();
            Assert.StartsWith("doLogin #7", logged);
            Assert.Contains("tech1", logged);
            Assert.DoesNotContain("s3cret", logged);
            Assert.DoesNotContain("tok-42", logged);

            var change = new MRpcMessage { MethodName = "changePassword", ParamList = new List<object> { "old-pw", "new-pw" } };
            Assert.DoesNotContain("old-pw", change.ToString());
            Assert.DoesNotContain("new-pw", change.ToString());
        }
    }
}

using Prototype.Business.Model.Transport;
using Xunit;

namespace Prototype.Business.Tests
{
    public class TransportTests
    {
        [Fact]
        public void RequestAnsweredThroughItsResponseReadsBack()
        {
            RequestGenerator generator = new RequestGenerator(PrototypeModules.AUTHENTICATE, PrototypeAction.DO, "SignIn");
            generator.AddItem("appName", "APP-1");
            generator.AddItem("seqNum", "0003");

            RequestReader request = new RequestReader(generator.GetRequestXML());
            Assert.Equal(PrototypeModules.Configuration, request.module);
            Assert.Equal(PrototypeAction.Special, request.action);
            Assert.Equal("APP-1", request.GetAttributeValue("appName"));

            request.Response.SetRecordsAffected(2);
            request.Response.SetStatusAsSuccess("<result/>", "data one");
            ResponseReader response = new ResponseReader(request.Response.GetResponseXML());

            Assert.True(response.IsSuccess);
            Assert.Equal(PrototypeModules.Configuration, response.module);
            Assert.Equal(PrototypeAction.Special, response.action);
            Assert.Equal("SignIn", response.eventName);
            Assert.Equal("0003", response.GetAttributeValue("seqNum"));
            Assert.Equal("<result/>", response.Response);
            Assert.Equal("data one", response.Data1);
            Assert.Equal(2, response.RecordsAffected);
        }

        [Fact]
        public void ARequestPropertyReplacedInTheResponseReadsBackOnce()
        {
            RequestGenerator generator = new RequestGenerator(PrototypeModules.AUTHENTICATE, PrototypeAction.DO, "SignIn");
            generator.AddItem("appName", "APP-1");
            RequestReader request = new RequestReader(generator.GetRequestXML());
            request.Response.ReplaceProperty("appName", "APP-2");
            request.Response.SetStatusAsSuccess(string.Empty);
            Assert.Equal("APP-2", new ResponseReader(request.Response.GetResponseXML()).GetAttributeValue("appName"));
        }
    }
}

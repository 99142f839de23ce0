/*
 * Contract for any handler that takes a RequestReader and returns nothing.
 */
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
	public interface IRequestProcessor
	{
        void ProcessRequest(RequestReader request);
	}
}

/*
 * Base class for controllers that holds the shared API object; the parameterless constructor
 * leaves it null.
 */
namespace CommonControls.Code.API.Controllers
{
    public class BaseController
    {
        public API api;
        public BaseController()
        {
        }
        public BaseController(API inAPI)
        {
            api = inAPI;
        }
    }
}

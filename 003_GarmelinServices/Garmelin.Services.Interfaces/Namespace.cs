// ApiService imports this namespace; the services' interfaces themselves sit in Garmelin.Services.
namespace Garmelin.Services.Interfaces { }

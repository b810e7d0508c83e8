// Stand-in for the model server's client library: the base of every server geometry.
namespace Cyvovo.Novapoint.Service.Geometry
{
    public class Geometry
    {
    }
}

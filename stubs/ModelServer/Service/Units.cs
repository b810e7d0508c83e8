// Stand-in for the model server's client library: the unit system of the open model.
namespace Cyvovo.Novapoint.Service
{
    public enum UnitSystem
    {
        Metric = 0,
        English = 1, Imperial = 1,
    }

    public enum FootType
    {
        International = 0, InternationalFoot = 0,
        USSurvey = 1, SurveyFoot = 1,
    }

    public class UnitSystemQuadri
    {
        public UnitSystem UnitSystem { get; set; }
        public FootType FootType { get; set; }
    }
}

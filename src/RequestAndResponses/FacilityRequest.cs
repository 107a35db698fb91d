namespace CORE.RequestAndResponses
{
    /// <summary>
    /// The organization that a registration asks to join.
    /// </summary>
    public class FacilityRequest
    {
    }
}

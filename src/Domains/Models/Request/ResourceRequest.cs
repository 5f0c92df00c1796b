/*
 * Holds one Label string, with no attribute requiring or bounding it.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class ResourceRequest
{
    public string Label { get; set; }
}

/*
 * Generic envelope that places a payload of any type under a ResultSet property.
 */
namespace ValviRel.Mobile.Models.Response;

public class ResultSetWrapper<T>
{
    public T ResultSet { get; set; }
}

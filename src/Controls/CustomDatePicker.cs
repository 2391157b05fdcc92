/*
 * A DatePicker subclass that adds no members beyond a parameterless constructor.
 */
namespace ValviRel.Mobile.Controls;

public class CustomDatePicker : DatePicker
{
    public CustomDatePicker()
    {
    }
}

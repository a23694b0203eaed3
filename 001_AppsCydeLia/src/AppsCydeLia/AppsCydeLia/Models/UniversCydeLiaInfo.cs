/*
 * Declares an empty model class with no columns or members.
 */
namespace AppsCydeLia.Models
{
    public class UniversCydeLiaInfo
    {
    }
}

// Stand-in for Validation.Strings: the program's own strings are hidden in a resource that is not
// part of this source; nothing here decodes them. Each call returns the name it was asked for.
namespace Validation
{
    public class Strings
    {
        public static string ResourceString25()
        {
            return "ResourceString25";
        }
    }
}

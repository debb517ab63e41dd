/*
 * Declares an empty public class with only a parameterless constructor.
 */
using SQLite;

namespace CoreTD
{
    public class MyClass
    {
        public MyClass()
        {

        }
    }
}

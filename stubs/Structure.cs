// Stand-in for the maker's Structure library: the obfuscator markers, plain attributes that do nothing.
using System;

namespace Structure
{
    public class HellFuscateMe : Attribute
    {
    }

    public class HellFuscateMeNot : Attribute
    {
    }
}

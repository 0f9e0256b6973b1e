/*
 * Declares an empty public class with no members in the AssemblyCSharp namespace.
 */
using Newtonsoft.Json;

namespace AssemblyCSharp
{
public class EmptyClass
{
}
}

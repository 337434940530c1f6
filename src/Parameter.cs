/*
 * A name and value pair whose setters only subclasses can use.
 */
namespace StudyCfg
{
    public class Parameter
    {
        public string Name { get; protected set; }
        public string Value { get; protected set; }
    }
}

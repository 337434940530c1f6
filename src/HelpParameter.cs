/*
 * A Parameter named help; its private constructor blocks creation from outside.
 */
namespace StudyCfg
{
    public class HelpParameter : Parameter
    {
        private HelpParameter()
        {
            Name = "help";
        }
    }
}

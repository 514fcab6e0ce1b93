namespace Enterprise.Common.Interop.PostMortemDebugging;

using Interfaces;

public class CrashProducer : ICrashProducer
{
    public virtual void ProduceAccessViolation()
    {
        unsafe
        {
            // Writing through null deliberately raises an access violation for dump testing.
            sbyte* t = null;

            *t = 0;
        }
    }
}

namespace Enterprise.Common.Interop;


public class LowFragmentationHeapEnabler
{
};

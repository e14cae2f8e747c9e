namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// This class is generated to ensure the assembly is not trimmed by the Android Custom Linker
    /// </summary>
	internal sealed class XCTInitCaller
	{
        /// <summary>
        /// This method will call the Xamarin.CommunityToolkit.Helpers.XCT.Init() and allow the toolkit to initialize correctly.
        /// </summary>
		public void CallInit()
		{
			// A direct call gives the linker a reference, so the toolkit assembly is kept.
			Xamarin.CommunityToolkit.Helpers.XCT.Init();
		}
	}
}

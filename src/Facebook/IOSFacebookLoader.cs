using Facebook;

namespace Facebook
{
    /////<summary>
    /////Loader that provides the iOS Facebook implementation.
    /////</summary>

    public class IOSFacebookLoader : FB.CompiledFacebookLoader
    {
        /////<summary>
        /////Virtual function to return SDK for IOS
        /////</summary>
        protected override IFacebook fb
        {
            // Each access asks the component factory for the iOS implementation; no instance is
            // cached in this loader.
            get {     
				return FBComponentFactory.GetComponent<IOSFacebook>();
			}
        }

        public IOSFacebookLoader()
        {
        }
    }
}

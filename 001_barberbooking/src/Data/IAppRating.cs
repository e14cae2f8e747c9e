namespace barberbooking.Data
{
    /// <summary>
    /// Platform service (DependencyService): opens the store page to rate the app.
    /// </summary>
    public interface IAppRating
    {
        void RateApp();
    }
}

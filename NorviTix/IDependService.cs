namespace NorviTix
{
    // Global settings interface, for platform-specific conditional logic
    public interface IDependService
    {
        /// <summary>
        /// Returns a string, so callers must parse it before comparing it as a number.
        /// </summary>
        string GetBuildNumber(); // 拿buildnumber

    }
}

namespace SharpLightReporting
{
    #region interface IReportModel
    /// <summary>
    /// Marker for the objects that ReportEngine fills a template from. The engine reads their
    /// public properties and calls their public parameterless methods by the names in the tags.
    /// </summary>
    public interface IReportModel
    {
    }
    #endregion
}

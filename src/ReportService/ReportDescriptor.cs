/// <summary>
/// A general descriptor of a report for the reporting service.
/// </summary>
public class ReportDescriptor
{
    /// <summary>
    /// Every member starts null, including Attributes and Criteria, so readers must handle a null
    /// array as well as an empty one.
    /// </summary>
    public ReportDescriptor()
    {
    }
    /// <summary>
    /// Strongly-typed key/value. This is needed to
    /// correctly serialize the attributes and criteria,
    /// which may be objects (e.g. with dates).
    /// </summary>
    public struct KeyValue
    {
        /// <summary>
        /// Keys are not checked for null or uniqueness, so duplicates stay in array order.
        /// </summary>
        public string Key;
        public object Value;
    }

    private DataSource _oDataSource;
    private string _strPath;
    private KeyValue[] _oAttributes;
    private KeyValue[] _oCriteria;

    /// <summary>
    /// The data source where the report lives.
    /// </summary>
    public DataSource DataSource
    {
        get
        {
            return _oDataSource;
        }
        set
        {
            _oDataSource = value;
        }
    }
    /// <summary>
    /// The partial path of the report.
    /// </summary>
    public string Path
    {
        get
        {
            return _strPath;
        }
        set
        {
            _strPath = value;
        }
    }
    /// <summary>
    /// The attributes to set into the properties of the document.
    /// </summary>
    public KeyValue[] Attributes
    {
        get
        {
            return _oAttributes;
        }
        // The setter keeps the caller's array, not a copy, so changing its elements afterwards
        // changes this descriptor.
        set
        {
            _oAttributes = value;
        }
    }
    /// <summary>
    /// The criteria to set into the properties of the document.
    /// </summary>
    public KeyValue[] Criteria
    {
        get
        {
            return _oCriteria;
        }
        set
        {
            _oCriteria = value;
        }
    }
}

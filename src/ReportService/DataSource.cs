using System;

/// <summary>
/// Describes a data source known to the reporting service.
/// </summary>
public class DataSource
{
	/// <summary>
	/// The parameterless constructor leaves Name, Type and Configuration null until assigned. No
	/// setter checks or defaults its value, so Type can hold any string.
	/// </summary>
	public DataSource()
	{
	}

    private string _strName;
    private string _strType;
    private object _oConfiguration;

    /// <summary>
    /// Gets or sets the name of the data source which will be
    /// used at the reporting service to determine where the report should be saved.
    /// </summary>
    public string Name
    {
        get
        {
            return _strName;
        }
        set
        {
            _strName = value;
        }
    }
    /// <summary>
    /// The type of the data source. Should be one of "xml", "sql", etc.
    /// </summary>
    public string Type
    {
        get
        {
            return _strType;
        }
        set
        {
            _strType = value;
        }
    }
    /// <summary>
    /// The configuration object from the data source. Should be serializable.
    /// </summary>
    /// <remarks>
    /// Sample configurations:
    /// 
    /// XML: None
    /// SQL: Name of the machine and the database.
    /// </remarks>
    public object Configuration
    {
        get
        {
            return _oConfiguration;
        }
        // The setter keeps the caller's object by reference, so later changes to it show through
        // this property.
        set
        {
            _oConfiguration = value;
        }
    }
}

/// <summary>
/// Requires a read-only string property named propertyName.
/// </summary>
public interface IGenericProperty
{       
	string propertyName
	{
		get;
	}       
}

/// <summary>
/// A value put in place of its token in a localised text.
/// </summary>
public class LocaleParam
{
	public string ParamToken;
	public object Value;

	public LocaleParam(string paramToken, object value)
	{
		ParamToken = paramToken;
		Value = value;
	}
}

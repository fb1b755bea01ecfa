/*
 * Parameterless delegate whose invocation yields an IJsonWrapper for the caller to use.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}

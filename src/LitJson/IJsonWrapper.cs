/*
 * Declares the factory delegate that creates a fresh JSON wrapper object.
 */
namespace LitJson {
public delegate IJsonWrapper WrapperFactory ();


}

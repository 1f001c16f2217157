/*
 * Condition values that cover array, object, property and value contexts.
 */
namespace LitJson {

enum Condition {
    InArray,
    InObject,
    NotAProperty,
    Property,
    Value
}
}

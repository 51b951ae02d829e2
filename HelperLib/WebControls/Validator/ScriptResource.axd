// Placeholder: InputValidations registers this script, but nothing in the code describes what it does.

public enum ValidationType
{
	NotEmpty,
	MaxLength,
	MinLength,
	Email
}

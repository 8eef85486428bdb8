namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// Settings section of the LibreTranslate machine translator.
/// </summary>
public class LibreTranslateMachineTranslator
{
}

/// <summary>
/// Settings section of the Anthropic machine translator.
/// </summary>
public class AnthropicMachineTranslator
{
}

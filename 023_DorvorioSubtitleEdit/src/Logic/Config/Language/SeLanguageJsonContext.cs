/*
 * Reads, writes and describes single string properties of two text-holding types, LanguageFile and
 * LanguageSpellCheck, through methods that take a plain object. These methods sit inside a
 * System.Text.Json serializer context. Most properties get three members. A Read method casts the
 * object to the owning type and returns the property, and a Write method casts and assigns. A
 * Describe method finds the property by reflection so that its attributes can be queried. The
 * nested class declares no fields, so calls share no state and may come in any order, provided
 * each Read or Write gets an instance of the type it casts to.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

internal partial class SeLanguageJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Serializable marks the nested type for runtime serialization. Because it is private, only
    /// the enclosing context can reach it. Because it declares no fields, one instance behaves
    /// exactly like any other.
    /// </summary>
    [System.Serializable]
    private sealed class LanguageVideoAccessors
    {
        /// <summary>
        /// Looks up PropertyHeaderSourceCurrentFile on LanguageFile. Instance together with Public
        /// and NonPublic finds the property whether it is public, internal or private, but skips a
        /// static property of the same name. The typeof(string) argument and the empty parameter
        /// array limit the match to a non-indexed property whose type is exactly string. If that
        /// property were retyped to int, GetProperty would match nothing and this method would
        /// return null.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyHeaderSourceCurrentFile() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyHeaderSourceCurrentFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Casts obj to LanguageFile and returns PropertyHeaderSourceTemplateFile. Passing a
        /// LanguageSpellCheck throws InvalidCastException. Passing null casts to null, and the
        /// member access then throws NullReferenceException. A null property value comes back as
        /// null, which the string? return type allows.
        /// </summary>
        internal string? ReadPropertyHeaderSourceTemplateFile(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyHeaderSourceTemplateFile;

        /// <summary>
        /// Assigns value as given, with no trimming, defaulting or checking. Writing null or an
        /// empty string stores exactly that, and the matching Read then returns it unchanged.
        /// </summary>
        internal void WritePropertyHeaderSourceTemplateFile(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyHeaderSourceTemplateFile = value;

        /// <summary>
        /// Every call repeats the reflection search. There is no field to cache a PropertyInfo in,
        /// so a caller that queries the same property many times pays for the lookup each time.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyHeaderSourceTemplateFile() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyHeaderSourceTemplateFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PropertyTemplateFile. These are instance methods even though none of them touches
        /// instance state, so calling or binding one needs a LanguageVideoAccessors object.
        /// </summary>
        internal string? ReadPropertyTemplateFile(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFile;

        /// <summary>
        /// An assignment through a cast like this compiles only when LanguageFile is a reference
        /// type; for a struct the unboxed copy could not be assigned. The new value therefore lands
        /// on the very object passed in and is visible to every holder of that reference.
        /// </summary>
        internal void WritePropertyTemplateFile(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFile = value;

        /// <summary>
        /// BindingFlags.IgnoreCase is not set, so the name must match exactly. A property spelled
        /// propertyTemplateFile would not be found, and the method would return null.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyTemplateFile() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyTemplateFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PropertyTemplateFileHint. When the property is null this reader returns null; it
        /// substitutes no fallback text.
        /// </summary>
        internal string? ReadPropertyTemplateFileHint(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFileHint;

        /// <summary>
        /// The cast runs before the assignment. An object of the wrong type therefore throws before
        /// anything is written, and no partial update can happen.
        /// </summary>
        internal void WritePropertyTemplateFileHint(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFileHint = value;

        /// <summary>
        /// The result is typed as ICustomAttributeProvider rather than PropertyInfo. Callers see
        /// only attribute queries such as GetCustomAttributes and IsDefined unless they cast the
        /// result back.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyTemplateFileHint() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyTemplateFileHint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Returns the stored text of PropertyTemplateSummaryX unchanged. This accessor does no
        /// formatting or substitution, so nothing here fills in any placeholder the text may hold.
        /// </summary>
        internal string? ReadPropertyTemplateSummaryX(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateSummaryX;

        /// <summary>
        /// Strings are stored by reference, so a Read straight after this Write returns the same
        /// string instance that was passed in as value.
        /// </summary>
        internal void WritePropertyTemplateSummaryX(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateSummaryX = value;

        /// <summary>
        /// The binder argument is null, so the default binder settles the match. The null modifiers
        /// argument matters only for parameters, and the empty type array already rules those out.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyTemplateSummaryX() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyTemplateSummaryX", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PropertyTemplateFileNotFound through the property's getter, so any logic inside
        /// that getter runs here too.
        /// </summary>
        internal string? ReadPropertyTemplateFileNotFound(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFileNotFound;

        /// <summary>
        /// This line compiles only while PropertyTemplateFileNotFound has a set accessor this class
        /// can reach. A property made init-only or get-only would stop the assignment from
        /// compiling.
        /// </summary>
        internal void WritePropertyTemplateFileNotFound(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFileNotFound = value;

        /// <summary>
        /// The property name appears twice: as a member access in Read and Write, and as a string
        /// literal here. If the property is renamed, the compiler flags the member accesses, but
        /// this literal keeps compiling and the lookup quietly returns null.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyTemplateFileNotFound() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyTemplateFileNotFound", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PropertyTemplateFileInvalid, with the same cast rules: a non-LanguageFile argument
        /// throws InvalidCastException, and a null argument throws NullReferenceException.
        /// </summary>
        internal string? ReadPropertyTemplateFileInvalid(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFileInvalid;

        /// <summary>
        /// Stores value into PropertyTemplateFileInvalid through the setter, so any setter logic on
        /// LanguageFile runs as part of this call.
        /// </summary>
        internal void WritePropertyTemplateFileInvalid(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyTemplateFileInvalid = value;

        /// <summary>
        /// Nullable annotations are not part of the runtime type. Declaring the property as string?
        /// still matches typeof(string), but changing it to object would make this lookup return
        /// null.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyTemplateFileInvalid() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyTemplateFileInvalid", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// PropertyDefaultColor is handled as plain text. This reader neither parses it nor checks
        /// it as a colour.
        /// </summary>
        internal string? ReadPropertyDefaultColor(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyDefaultColor;

        /// <summary>
        /// Any string is accepted, including one that is not a colour at all. Whether a value is
        /// valid is not decided here.
        /// </summary>
        internal void WritePropertyDefaultColor(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyDefaultColor = value;

        /// <summary>
        /// Finds PropertyDefaultColor on LanguageFile with the same non-static, exact-name,
        /// exact-type, non-indexed match as the other Describe methods.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribePropertyDefaultColor() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyDefaultColor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PropertyDefaultColorTemplateHint, which is a separate property from
        /// PropertyDefaultColor. Reading one never yields the other's value.
        /// </summary>
        internal string? ReadPropertyDefaultColorTemplateHint(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyDefaultColorTemplateHint;

        /// <summary>
        /// Writes only PropertyDefaultColorTemplateHint. The sibling PropertyDefaultColor keeps
        /// whatever value it held before.
        /// </summary>
        internal void WritePropertyDefaultColorTemplateHint(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PropertyDefaultColorTemplateHint = value;

        internal System.Reflection.ICustomAttributeProvider DescribePropertyDefaultColorTemplateHint() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PropertyDefaultColorTemplateHint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PickTemplateFile. A null obj fails at the member access rather than at the cast,
        /// because casting null to a reference type succeeds.
        /// </summary>
        internal string? ReadPickTemplateFile(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PickTemplateFile;

        /// <summary>
        /// Writes PickTemplateFile on the caller's instance. Two Writes in a row leave only the
        /// second value stored.
        /// </summary>
        internal void WritePickTemplateFile(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).PickTemplateFile = value;

        internal System.Reflection.ICustomAttributeProvider DescribePickTemplateFile() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("PickTemplateFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads TtmlFiles, the last LanguageFile accessor in the class before the accessors switch
        /// to LanguageSpellCheck.
        /// </summary>
        internal string? ReadTtmlFiles(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).TtmlFiles;

        internal void WriteTtmlFiles(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile)obj).TtmlFiles = value;

        /// <summary>
        /// Because the search runs only on LanguageFile, a TtmlFiles property declared on some
        /// other type is never returned here.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribeTtmlFiles() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageFile).GetProperty("TtmlFiles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// From here on the accessors cast to LanguageSpellCheck instead. Handing them a
        /// LanguageFile throws InvalidCastException, just as LanguageFile accessors reject a
        /// LanguageSpellCheck, so each method must be paired with the right instance type.
        /// </summary>
        internal string? ReadSpellCheck(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).SpellCheck;

        /// <summary>
        /// As with LanguageFile, this assignment compiles only because LanguageSpellCheck is a
        /// reference type. The write therefore reaches the caller's object rather than a copy.
        /// </summary>
        internal void WriteSpellCheck(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).SpellCheck = value;

        /// <summary>
        /// Searches LanguageSpellCheck only. A property of the same name on LanguageFile would not
        /// be found by this method.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribeSpellCheck() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("SpellCheck", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads GetDictionariesTitle and returns null unchanged when the property is unset.
        /// </summary>
        internal string? ReadGetDictionariesTitle(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).GetDictionariesTitle;

        internal void WriteGetDictionariesTitle(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).GetDictionariesTitle = value;

        internal System.Reflection.ICustomAttributeProvider DescribeGetDictionariesTitle() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("GetDictionariesTitle", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads GetDictionaryInstructions. The text may be of any length; this accessor neither
        /// splits nor trims it.
        /// </summary>
        internal string? ReadGetDictionaryInstructions(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).GetDictionaryInstructions;

        internal void WriteGetDictionaryInstructions(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).GetDictionaryInstructions = value;

        internal System.Reflection.ICustomAttributeProvider DescribeGetDictionaryInstructions() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("GetDictionaryInstructions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Returns the raw text of UninstallDictionaryX. Nothing is inserted for X here.
        /// </summary>
        internal string? ReadUninstallDictionaryX(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).UninstallDictionaryX;

        internal void WriteUninstallDictionaryX(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).UninstallDictionaryX = value;

        /// <summary>
        /// If UninstallDictionaryX were made static, the missing BindingFlags.Static would make
        /// this return null even though the name still matches.
        /// </summary>
        internal System.Reflection.ICustomAttributeProvider DescribeUninstallDictionaryX() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("UninstallDictionaryX", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadAddNameToUserDictionary(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddNameToUserDictionary;

        internal void WriteAddNameToUserDictionary(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddNameToUserDictionary = value;

        internal System.Reflection.ICustomAttributeProvider DescribeAddNameToUserDictionary() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("AddNameToUserDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// AddNameToNamesList and AddNamesToNamesList, just below, are distinct properties whose
        /// names differ by one letter. Each accessor touches only its own property.
        /// </summary>
        internal string? ReadAddNameToNamesList(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddNameToNamesList;

        internal void WriteAddNameToNamesList(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddNameToNamesList = value;

        internal System.Reflection.ICustomAttributeProvider DescribeAddNameToNamesList() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("AddNameToNamesList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadAddNamesToNamesList(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddNamesToNamesList;

        internal void WriteAddNamesToNamesList(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddNamesToNamesList = value;

        internal System.Reflection.ICustomAttributeProvider DescribeAddNamesToNamesList() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("AddNamesToNamesList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads ImportXNames as stored; this accessor fills in no value for X.
        /// </summary>
        internal string? ReadImportXNames(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).ImportXNames;

        internal void WriteImportXNames(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).ImportXNames = value;

        internal System.Reflection.ICustomAttributeProvider DescribeImportXNames() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("ImportXNames", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads SomeNamesAreNotProperCase; this accessor only returns text and changes no letter
        /// case.
        /// </summary>
        internal string? ReadSomeNamesAreNotProperCase(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).SomeNamesAreNotProperCase;

        internal void WriteSomeNamesAreNotProperCase(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).SomeNamesAreNotProperCase = value;

        internal System.Reflection.ICustomAttributeProvider DescribeSomeNamesAreNotProperCase() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("SomeNamesAreNotProperCase", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadEnterOneNamePerLine(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).EnterOneNamePerLine;

        internal void WriteEnterOneNamePerLine(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).EnterOneNamePerLine = value;

        internal System.Reflection.ICustomAttributeProvider DescribeEnterOneNamePerLine() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("EnterOneNamePerLine", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadNoNamesAdded(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).NoNamesAdded;

        internal void WriteNoNamesAdded(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).NoNamesAdded = value;

        internal System.Reflection.ICustomAttributeProvider DescribeNoNamesAdded() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("NoNamesAdded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Returns XOfYNamesImported as stored. Filling in any X and Y values is not done by this
        /// accessor.
        /// </summary>
        internal string? ReadXOfYNamesImported(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).XOfYNamesImported;

        internal void WriteXOfYNamesImported(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).XOfYNamesImported = value;

        internal System.Reflection.ICustomAttributeProvider DescribeXOfYNamesImported() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("XOfYNamesImported", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads NoDictionariesFound; calling it makes no check for installed dictionaries.
        /// </summary>
        internal string? ReadNoDictionariesFound(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).NoDictionariesFound;

        internal void WriteNoDictionariesFound(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).NoDictionariesFound = value;

        internal System.Reflection.ICustomAttributeProvider DescribeNoDictionariesFound() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("NoDictionariesFound", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads WordNotFound from the LanguageSpellCheck instance; it returns only the stored
        /// property value.
        /// </summary>
        internal string? ReadWordNotFound(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).WordNotFound;

        internal void WriteWordNotFound(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).WordNotFound = value;

        internal System.Reflection.ICustomAttributeProvider DescribeWordNotFound() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("WordNotFound", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadLoadSourceImage(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).LoadSourceImage;

        internal void WriteLoadSourceImage(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).LoadSourceImage = value;

        internal System.Reflection.ICustomAttributeProvider DescribeLoadSourceImage() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("LoadSourceImage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads LineXofY unformatted, like the other X-named readers.
        /// </summary>
        internal string? ReadLineXofY(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).LineXofY;

        internal void WriteLineXofY(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).LineXofY = value;

        internal System.Reflection.ICustomAttributeProvider DescribeLineXofY() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("LineXofY", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// ChangeWordFromXToY and ChangeAllWordsFromXToY, just below, are separate properties, so
        /// writing one leaves the other's value untouched.
        /// </summary>
        internal string? ReadChangeWordFromXToY(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).ChangeWordFromXToY;

        internal void WriteChangeWordFromXToY(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).ChangeWordFromXToY = value;

        internal System.Reflection.ICustomAttributeProvider DescribeChangeWordFromXToY() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("ChangeWordFromXToY", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadChangeAllWordsFromXToY(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).ChangeAllWordsFromXToY;

        internal void WriteChangeAllWordsFromXToY(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).ChangeAllWordsFromXToY = value;

        internal System.Reflection.ICustomAttributeProvider DescribeChangeAllWordsFromXToY() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("ChangeAllWordsFromXToY", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// IgnoreWordXOnce and IgnoreWordXAlways, just below, each have their own accessors. A
        /// caller must choose the matching method, because neither method touches the other
        /// property.
        /// </summary>
        internal string? ReadIgnoreWordXOnce(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).IgnoreWordXOnce;

        internal void WriteIgnoreWordXOnce(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).IgnoreWordXOnce = value;

        internal System.Reflection.ICustomAttributeProvider DescribeIgnoreWordXOnce() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("IgnoreWordXOnce", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadIgnoreWordXAlways(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).IgnoreWordXAlways;

        internal void WriteIgnoreWordXAlways(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).IgnoreWordXAlways = value;

        internal System.Reflection.ICustomAttributeProvider DescribeIgnoreWordXAlways() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("IgnoreWordXAlways", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads WordXAddedToNamesList as stored text; this accessor does not add anything to any
        /// list.
        /// </summary>
        internal string? ReadWordXAddedToNamesList(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).WordXAddedToNamesList;

        internal void WriteWordXAddedToNamesList(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).WordXAddedToNamesList = value;

        internal System.Reflection.ICustomAttributeProvider DescribeWordXAddedToNamesList() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("WordXAddedToNamesList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadWordXAddedToUserDictionary(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).WordXAddedToUserDictionary;

        internal void WriteWordXAddedToUserDictionary(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).WordXAddedToUserDictionary = value;

        internal System.Reflection.ICustomAttributeProvider DescribeWordXAddedToUserDictionary() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("WordXAddedToUserDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads UseSuggestionX. The Always variant below is a different property with its own
        /// Read, Write and Describe.
        /// </summary>
        internal string? ReadUseSuggestionX(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).UseSuggestionX;

        internal void WriteUseSuggestionX(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).UseSuggestionX = value;

        internal System.Reflection.ICustomAttributeProvider DescribeUseSuggestionX() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("UseSuggestionX", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        internal string? ReadUseSuggestionXAlways(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).UseSuggestionXAlways;

        internal void WriteUseSuggestionXAlways(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).UseSuggestionXAlways = value;

        internal System.Reflection.ICustomAttributeProvider DescribeUseSuggestionXAlways() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("UseSuggestionXAlways", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads AddXToUserDictionary; like its sibling accessors, it only reads stored text.
        /// </summary>
        internal string? ReadAddXToUserDictionary(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddXToUserDictionary;

        internal void WriteAddXToUserDictionary(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).AddXToUserDictionary = value;

        internal System.Reflection.ICustomAttributeProvider DescribeAddXToUserDictionary() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("AddXToUserDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads IgnoreAllX with the LanguageSpellCheck cast rules: the wrong type throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        internal string? ReadIgnoreAllX(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).IgnoreAllX;

        internal void WriteIgnoreAllX(object obj, string? value) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).IgnoreAllX = value;

        internal System.Reflection.ICustomAttributeProvider DescribeIgnoreAllX() => typeof(Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck).GetProperty("IgnoreAllX", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, typeof(string), System.Array.Empty<global::System.Type>(), null);

        /// <summary>
        /// Reads PickSpellCheckDictionaryDotDotDot from a LanguageSpellCheck instance. It follows
        /// the same cast rules and returns null when the property is unset.
        /// </summary>
        internal string? ReadPickSpellCheckDictionaryDotDotDot(object obj) => ((Dorvorio.SubtitleEdit.Logic.Config.Language.File.LanguageSpellCheck)obj).PickSpellCheckDictionaryDotDotDot;
    }
}

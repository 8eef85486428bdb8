/*
 * Models the JSON result of a text language detection. The result carries an error message and a
 * data block, which names a dominant language and lists other languages, each with a probability
 * percentage. Parse builds the whole tree with Json.NET. It returns null instead of throwing when
 * deserialization fails, so callers must check for null before reading errorMessage or data. Every
 * property setter raises PropertyChanged only when the value changes, so the parsed objects can be
 * bound to the UI directly. The property names are lower-case and snake-case, matching the JSON
 * keys that Json.NET maps onto them.
 */
using Newtonsoft.Json;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection.Data {
  public class LinguaLangDetectionResult : ObjectWithApplyDefaultValue {
    private string _errorMessage;
    private Data _data;

    public string errorMessage {
      get { return this._errorMessage; }
      set {
        if (string.Equals(this._errorMessage, value, StringComparison.Ordinal))
          return;
        this._errorMessage = value;
        this.OnPropertyChanged(nameof (errorMessage));
      }
    }

    public Data data {
      get { return this._data; }
      set {
        if (object.Equals((object)this._data, (object)value))
          return;
        this._data = value;
        this.OnPropertyChanged(nameof (data));
      }
    }

    /// <summary>
    /// Any exception from Json.NET is swallowed and null is returned, so malformed input and a
    /// failed detection are told apart only by a null result versus a populated errorMessage.
    /// </summary>
    public static LinguaLangDetectionResult Parse(string json) {
      try {
        return JsonConvert.DeserializeObject<LinguaLangDetectionResult>(json);
      }
      catch (Exception ex) { }
      return null;
    }

    public class LangDetectedEntry : ObjectWithApplyDefaultValue {
      private string _language;
      private double _probabilityPercentage;

      public string language {
        get { return this._language; }
        set {
          if (string.Equals(this._language, value, StringComparison.Ordinal))
            return;
          this._language = value;
          this.OnPropertyChanged(nameof (language));
        }
      }

      /// <summary>
      /// Values are compared exactly as doubles, so even a tiny difference raises a change.
      /// </summary>
      public double probability_percentage {
        get { return this._probabilityPercentage; }
        set {
          if (this._probabilityPercentage == value)
            return;
          this._probabilityPercentage = value;
          this.OnPropertyChanged(nameof (probability_percentage));
        }
      }
    }

    /// <summary>
    /// otherLanguages stays null when the JSON omits it, so callers should not assume an empty
    /// list.
    /// </summary>
    public class Data : ObjectWithApplyDefaultValue {
      private LangDetectedEntry _dominantLanguage;
      private List<LangDetectedEntry> _otherLanguages;

      public LangDetectedEntry dominantLanguage {
        get { return this._dominantLanguage; }
        set {
          if (object.Equals((object)this._dominantLanguage, (object)value))
            return;
          this._dominantLanguage = value;
          this.OnPropertyChanged(nameof (dominantLanguage));
        }
      }

      public List<LangDetectedEntry> otherLanguages {
        get { return this._otherLanguages; }
        set {
          if (object.Equals((object)this._otherLanguages, (object)value))
            return;
          this._otherLanguages = value;
          this.OnPropertyChanged(nameof (otherLanguages));
        }
      }
    }
  }
}

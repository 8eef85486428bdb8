/*
 * Models the JSON result of an audio language detection that is split by track. The result carries
 * a success flag, a list of error messages with severities, and a list of tracks. Each track has a
 * number, a dominant language and other languages, each with a probability percentage. Parse
 * deserializes the whole tree with Json.NET and returns null on failure instead of throwing. Every
 * setter raises PropertyChanged only when its value differs, and the lists are compared by
 * reference. This LangDetectedEntry is a separate nested type from the Lingua one, even though the
 * two have the same shape, so the two kinds of result cannot be mixed.
 */
using Newtonsoft.Json;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace CommonControls.Code.MainPlayer.LanguageDetection.TextLanguageDetection.Data {
  public class WhisperLangDetectionResult : ObjectWithApplyDefaultValue {
    private List<ErrorMessage> _errorMessages;
    private bool _success;
    private List<Track> _tracks;

    /// <summary>
    /// Holds one entry per problem the detector reported; it is null when the JSON has no
    /// errorMessages key.
    /// </summary>
    public List<ErrorMessage> errorMessages {
      get { return this._errorMessages; }
      set {
        if (object.Equals((object)this._errorMessages, (object)value))
          return;
        this._errorMessages = value;
        this.OnPropertyChanged(nameof (errorMessages));
      }
    }

    /// <summary>
    /// Defaults to false, so JSON that omits the key reads as a failure.
    /// </summary>
    public bool success {
      get { return this._success; }
      set {
        if (this._success == value)
          return;
        this._success = value;
        this.OnPropertyChanged(nameof (success));
      }
    }

    /// <summary>
    /// Holds one entry per analysed track; each entry carries its own number, so list position need
    /// not match trackNumber.
    /// </summary>
    public List<Track> tracks {
      get { return this._tracks; }
      set {
        if (object.Equals((object)this._tracks, (object)value))
          return;
        this._tracks = value;
        this.OnPropertyChanged(nameof (tracks));
      }
    }

    /// <summary>
    /// A deserialization exception is swallowed and null is returned, so a null result means the
    /// JSON could not be read, while success false means the detector reported a failure.
    /// </summary>
    public static WhisperLangDetectionResult Parse(string json) {
      try {
        return JsonConvert.DeserializeObject<WhisperLangDetectionResult>(json);
      }
      catch (Exception ex) { }
      return null;
    }
    
    /// <summary>
    /// Both fields are kept as raw strings; severity is not checked against any fixed set of
    /// values.
    /// </summary>
    public class ErrorMessage : ObjectWithApplyDefaultValue {
      private string _message;
      private string _severity;

      public string message {
        get { return this._message; }
        set {
          if (string.Equals(this._message, value, StringComparison.Ordinal))
            return;
          this._message = value;
          this.OnPropertyChanged(nameof (message));
        }
      }

      public string severity {
        get { return this._severity; }
        set {
          if (string.Equals(this._severity, value, StringComparison.Ordinal))
            return;
          this._severity = value;
          this.OnPropertyChanged(nameof (severity));
        }
      }
    }

    // from dominantLanguage in results/tracks
    public class LangDetectedEntry : ObjectWithApplyDefaultValue {
      /// <summary>
      /// Separate from LinguaLangDetectionResult.LangDetectedEntry, so values from the two
      /// detectors are not interchangeable without copying.
      /// </summary>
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
      /// Assigning an equal double raises no change event.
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

    // from tracks
    public class Track : ObjectWithApplyDefaultValue {
      /// <summary>
      /// trackNumber defaults to 0 when the JSON omits it, so it can match a track that was
      /// actually numbered 0.
      /// </summary>
      private int _trackNumber;
      private LangDetectedEntry _dominantLanguage;
      private List<LangDetectedEntry> _otherLanguages;

      public int trackNumber {
        get { return this._trackNumber; }
        set {
          if (this._trackNumber == value)
            return;
          this._trackNumber = value;
          this.OnPropertyChanged(nameof (trackNumber));
        }
      }

      public LangDetectedEntry dominantLanguage {
        get { return this._dominantLanguage; }
        set {
          if (object.Equals((object)this._dominantLanguage, (object)value))
            return;
          this._dominantLanguage = value;
          this.OnPropertyChanged(nameof (dominantLanguage));
        }
      }

      /// <summary>
      /// Compared by reference, so assigning a new list with the same contents still raises a
      /// change.
      /// </summary>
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

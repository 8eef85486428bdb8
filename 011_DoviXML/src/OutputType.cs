namespace DoviXML {
    /// <summary>
    /// Severity and category of a reported message. The values are declared in rising severity from
    /// TRACE to ERROR, followed by two special cases for a properties-file problem and an error
    /// with a resolution suggestion.
    /// </summary>
    enum OutputType {
        //A trace message indicates information on check being performed.
        TRACE,

        //An informational message is just sharing some valuable information about the status of the test (e.g. version of metadata was derived with confidence level of 90%) but doesn't indicate anomalies.
        INFO,

        //A warning message describes observations of suspicious availability of data that might or might not be anomalous. 
        WARNING,

        //An error message notifies anomalies has been detected based on specification or follows recommendations. 
        ERROR,

        //A warning message describes missing or unusable XmlPropertiesFile.
        WARNINGPROPERTIESFILE,

        //An error message notifies anomalies has been detected based on specification or follows recommendations and additional information guides the resolution for the anomalies.
        ERRORWITHMETAFIERSUGGESTION
    };
}

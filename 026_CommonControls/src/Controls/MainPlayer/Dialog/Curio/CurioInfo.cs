using CurioAPI.Data.Items;
using CurioAPI.Data.People;
using CurioAPI.Data.Search;
using Newtonsoft.Json;
using IXVELIO.Object;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Holds the analysis for the current media item; each setter raises PropertyChanged only when
    /// the new value differs.
    /// </summary>
    public sealed class CurioInfo : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// The curio item from the media
        /// </summary>
        private CurioItemData curioItemMember;
        /// <summary>
        /// The curio peobles from the media
        /// </summary>
        private PeopleContent peoplesMember;
        
        /// <summary>
        /// The curio timeline data 
        /// </summary>
        private CurioTimelineData timelineDataMember;
        #endregion
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Properties
        /// <summary>
        /// The curio item from the the api
        /// </summary>
        public CurioItemData curioItem
        {
            get { return curioItemMember; }
            set
            {
                // Equals on these objects uses reference equality unless the types override it, so
                // setting a new but equal object still raises the event.
                if (Equals(curioItemMember, value))
                    return;
                curioItemMember = value;
                // Only this property's own name is raised; the controller's "curioInfo"
                // notification is separate and is what the panels listen for.
                OnPropertyChanged(nameof(curioItem));
            }
        }

        /// <summary>
        /// The curio people from the the api
        /// </summary>
        public PeopleContent peoples
        {
            get { return peoplesMember; }
            set
            {
                if (Equals(peoplesMember, value))
                    return;
                peoplesMember = value;
                OnPropertyChanged(nameof(peoples));
            }
        }

        /// <summary>
        /// The curio timeline data from the the api
        /// </summary>
        public CurioTimelineData timelineData
        {
            get { return timelineDataMember; }
            set
            {
                if (Equals(timelineDataMember, value))
                    return;
                timelineDataMember = value;
                OnPropertyChanged(nameof(timelineData));
            }
        }

        /// <summary>
        /// A class that have the curio timeline data
        /// </summary>
        public class CurioTimelineData : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Pairs one person with that person's timeline entries so both can be bound as one
            /// row.
            /// </summary>
            public class PeopleWithTimelineData : INotifyPropertyChanged
            {
                #region Members
                /// <summary>
                /// The curio people from the media
                /// </summary>
                private People peopleMember;
                /// <summary>
                /// The curio timeline people content from the media
                /// </summary>
                private TimelinePeopleContent peopleTimelineMember;


                #endregion
                #region Events
                public event PropertyChangedEventHandler PropertyChanged;

                #endregion
                #region Properties
                /// <summary>
                /// The curio people from the media
                /// </summary>
                public People People
                {
                    get { return peopleMember; }
                    set
                    {
                        // Same guard as the outer setters: no event when the reference is
                        // unchanged, including null to null.
                        if (Equals(peopleMember, value))
                            return;
                        peopleMember = value;
                        OnPropertyChanged(nameof(People));
                    }
                }

                /// <summary>
                /// The curio timeline people from the media
                /// </summary>
                public TimelinePeopleContent Timeline
                {
                    get { return peopleTimelineMember; }
                    set
                    {
                        if (Equals(peopleTimelineMember, value))
                            return;
                        peopleTimelineMember = value;
                        OnPropertyChanged(nameof(Timeline));
                    }
                }
                #endregion
                #region Methods
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
                }
                #endregion
            }
            #region Members
            /// <summary>
            /// The list is exposed as is; adding or removing items raises no notification, only
            /// replacing the whole list does.
            /// </summary>
            private System.Collections.Generic.List<PeopleWithTimelineData> peoplesMember;
            private TimelineLogos logosMember;
            private TimelineInsights insightsMember;
            private TimelineLocations locationsMember;
            private TimelineAudioContent audioMember;
            private TimelineMatureContent matureContentMember;
            private TimelineTechnicalCues technicalCuesMember;
            private TimelineSports sportsMember;
            private TimelineLabels labelsMember;
            #endregion
            #region Properties
            /// <summary>
            /// People timeline item from the the api
            /// </summary>
            public System.Collections.Generic.List<PeopleWithTimelineData> Peoples
            {
                get { return peoplesMember; }
                set
                {
                    // Replacing the list with another instance raises a change even if it has the
                    // same contents.
                    if (Equals(peoplesMember, value))
                        return;
                    peoplesMember = value;
                    OnPropertyChanged(nameof(Peoples));
                }
            }

            /// <summary>
            /// Logos timeline item from the the api
            /// </summary>
            public TimelineLogos Logos
            {
                get { return logosMember; }
                set
                {
                    if (Equals(logosMember, value))
                        return;
                    logosMember = value;
                    OnPropertyChanged(nameof(Logos));
                }
            }
            
            /// <summary>
            /// Insights timeline item from the the api
            /// </summary>
            public TimelineInsights Insights
            {
                get { return insightsMember; }
                set
                {
                    if (Equals(insightsMember, value))
                        return;
                    insightsMember = value;
                    OnPropertyChanged(nameof(Insights));
                }
            }

            /// <summary>
            ///  Locations timeline item from the the api
            /// </summary>
            public TimelineLocations Locations
            {
                get { return locationsMember; }
                set
                {
                    if (Equals(locationsMember, value))
                        return;
                    locationsMember = value;
                    OnPropertyChanged(nameof(Locations));
                }
            }

            /// <summary>
            /// Audio content timeline item from the the api
            /// </summary>
            public TimelineAudioContent Audio
            {
                get { return audioMember; }
                set
                {
                    if (Equals(audioMember, value))
                        return;
                    audioMember = value;
                    OnPropertyChanged(nameof(Audio));
                }
            }

            /// <summary>
            /// Mature content timeline item from the the api
            /// </summary>
            public TimelineMatureContent MatureContent
            {
                get { return matureContentMember; }
                set
                {
                    if (Equals(matureContentMember, value))
                        return;
                    matureContentMember = value;
                    OnPropertyChanged(nameof(MatureContent));
                }
            }

            /// <summary>
            /// Technical cues timeline item from the the api
            /// </summary>
            public TimelineTechnicalCues TechnicalCues
            {
                get { return technicalCuesMember; }
                set
                {
                    if (Equals(technicalCuesMember, value))
                        return;
                    technicalCuesMember = value;
                    OnPropertyChanged(nameof(TechnicalCues));
                }
            }

            /// <summary>
            /// Sports timeline item from the the api
            /// </summary>
            public TimelineSports Sports
            {
                get { return sportsMember; }
                set
                {
                    if (Equals(sportsMember, value))
                        return;
                    sportsMember = value;
                    OnPropertyChanged(nameof(Sports));
                }
            }

            /// <summary>
            /// Labels timeline item from the the api
            /// </summary>
            public TimelineLabels Labels
            {
                get { return labelsMember; }
                set
                {
                    if (Equals(labelsMember, value))
                        return;
                    labelsMember = value;
                    OnPropertyChanged(nameof(Labels));
                }
            }
            #endregion
        }
        #endregion
        #region Methods
        /// <summary>
        /// All members start null; consumers must null-check each part, since the API may leave any
        /// of them unset.
        /// </summary>
        public CurioInfo()
        { }

        /// <summary>
        /// Public so callers can force a refresh notification after changing data inside a held
        /// object.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}

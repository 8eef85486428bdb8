/*
 * Works on the single FeaturesMgr.Instance, so each step starts from the state the previous one
 * left: a product, a group on top of it, a rollback, then a switch of product.
 */
using System.Collections.Generic;
using CommonClass.Applications;
using Xunit;

namespace CommonClass.Tests
{
    public class CommonClassTests
    {
        [Fact]
        public void ProductDisablesAndGroupsOnlyTakeAway()
        {
            var fm = FeaturesMgr.Instance;
            fm.SetProductFeaturesByDisableFeatures(Products.IRIS_DCP_PRO.DisableFeatures);
            fm.SaveProductFeatures();
            Assert.False(fm.IsEnable(FeaturesMgr.Feature.ANNOTATIONS));
            Assert.True(fm.IsEnable(FeaturesMgr.Feature.DCP));
            Assert.False(fm.IsEnable(FeaturesMgr.Feature.CURIO));

            // A group keeps only the group features it lists; the rest of the product stays.
            fm.SetGroupFeatures(new List<FeaturesMgr.Feature> { FeaturesMgr.Feature.AUDIO_METER, FeaturesMgr.Feature.ANNOTATIONS });
            Assert.True(fm.IsEnable(FeaturesMgr.Feature.AUDIO_METER));
            Assert.False(fm.IsEnable(FeaturesMgr.Feature.VECTORSCOPE));
            // Listing ANNOTATIONS in the group does not turn back on what the product disabled.
            Assert.False(fm.IsEnable(FeaturesMgr.Feature.ANNOTATIONS));
            Assert.True(fm.IsEnable(FeaturesMgr.Feature.DCP));

            fm.RollbackToProductFeatures();
            // Rollback restores VECTORSCOPE, which the group had removed, from the product
            // features saved earlier.
            Assert.True(fm.IsEnable(FeaturesMgr.Feature.VECTORSCOPE));

            fm.SetProductFeatures(FeaturesMgr.Product.VAMP);
            Assert.False(fm.IsEnable(FeaturesMgr.Feature.DCP));
            Assert.True(fm.IsEnable(FeaturesMgr.Feature.AUDIO_METER));
        }
    }
}

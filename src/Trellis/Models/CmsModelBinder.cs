/*
 * Builds the model object for MVC binding from the request's 'tableSingleName' value instead of
 * the action's declared parameter type. It looks up a type of that name in the DataModel assembly
 * and namespace, then creates a RowBindModel<> closed over that type. It swaps in that type's
 * metadata, so the default binder fills the new instance's properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Spatial;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.UserModel;
using Staticlink.Cms.Models;
using Staticlink.Cms.Extensions;
using Staticlink.Cms.Repositories;
using Staticlink.Extensions;
using Trellis.Code;
using Trellis.Services;
using Trellis.Models;
using Staticlink.Net.Repositories;
using DataModel;

namespace Trellis.Models
{
    public class CmsModelBinder : DefaultModelBinder
    {
        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            #region dynamic

            var t = bindingContext.ValueProvider.GetValue("tableSingleName");

            // Binding cannot go on without the table name, so a missing value stops it with an
            // exception.
            if (t == null)
                throw new Exception(String.Format("Impossible to instantiate a model. The 'tableSingleName' query string parameter was not provided."));

            // The assembly-qualified name uses DataModel as both namespace and assembly; for
            // example, "ImageSet" becomes "DataModel.ImageSet,DataModel". An unknown name makes
            // Type.GetType return null, so MakeGenericType on the next line throws.
            var entityType = Type.GetType(String.Format("{0}.{1},{0}", "DataModel", (string)t.ConvertTo(typeof(string))));
            var rowBindingModelType = typeof(RowBindModel<>).MakeGenericType(entityType);

            var model = Activator.CreateInstance(rowBindingModelType);
            // Without this, the binder would keep the metadata of the declared modelType and miss
            // the runtime row type's properties.
            bindingContext.ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(() => model, rowBindingModelType);

            return model;

            #endregion
        }
    }
}

/*
 * Model binder that builds the concrete forgot-password model named by the posted "ModelType"
 * value. The default binder then fills in the properties of that runtime type rather than the
 * declared type.
 */
using System;
using System.Web.Mvc;

namespace ZalvoVia.MVC.Host.Models.Account {
    public class ForgotPasswordModelBinder : DefaultModelBinder {
        protected override object CreateModel( ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType ) {
            ValueProviderResult val = bindingContext.ValueProvider.GetValue( "ModelType" );
            // With throwOnError set to true, a name that cannot be resolved throws here instead of
            // returning null.
            Type t = Type.GetType( (string)val.ConvertTo( typeof( string ) ), true );
            if( !typeof( ForgotPasswordModelBase ).IsAssignableFrom( t ) ) {
                return base.CreateModel( controllerContext, bindingContext, modelType );
            }
            object model = Activator.CreateInstance( t );
            // Replaces the metadata with that of the concrete type, so the subclass's properties
            // and validation attributes are the ones that get bound.
            bindingContext.ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType( () => model, t );
            return model;
        }
    }
}

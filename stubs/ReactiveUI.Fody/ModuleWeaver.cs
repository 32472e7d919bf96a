// Replacement for ReactiveUI.Fody's weaver, written from its callers: the parts mark auto-properties
// with [Reactive] and expect their setters to raise PropertyChanged.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace ReactiveUI.Fody
{
    /// <summary>
    /// Rewrites the setter of each [Reactive] auto-property to
    /// <c>this.RaiseAndSetIfChanged(ref backingField, value, "Name")</c>, so that a change raises
    /// PropertyChanging and PropertyChanged and an equal value raises nothing.
    /// </summary>
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
        }

        // The attribute stays on the properties, so its assembly stays referenced.
        public override bool ShouldCleanReference => false;

        public override void Execute()
        {
            var extensions = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions");
            var raiseAndSet = ModuleDefinition.ImportReference(extensions.Methods.Single(m =>
                m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4 && m.GenericParameters.Count == 2));

            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass))
            {
                foreach (var property in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttributeName)))
                {
                    WeaveSetter(type, property, raiseAndSet);
                }
            }
        }

        private void WeaveSetter(TypeDefinition type, PropertyDefinition property, MethodReference raiseAndSet)
        {
            var backingField = type.Fields.FirstOrDefault(f => f.Name == "<" + property.Name + ">k__BackingField");
            if (property.SetMethod == null || property.GetMethod == null || backingField == null)
            {
                throw new WeavingException($"[Reactive] needs an auto-property with a getter and a setter: {type.FullName}.{property.Name}");
            }

            TypeReference ownerType = type;
            FieldReference fieldReference = backingField;
            if (type.HasGenericParameters)
            {
                var instance = new GenericInstanceType(type);
                foreach (var parameter in type.GenericParameters)
                {
                    instance.GenericArguments.Add(parameter);
                }
                ownerType = instance;
                fieldReference = new FieldReference(backingField.Name, backingField.FieldType, instance);
            }

            var call = new GenericInstanceMethod(raiseAndSet);
            call.GenericArguments.Add(ownerType);
            call.GenericArguments.Add(property.PropertyType);

            var body = property.SetMethod.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, fieldReference);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, call);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
            body.OptimizeMacros();
        }
    }
}

/*
 * Builds change objects that create, update or read a model property, and sends them on.
 */
namespace Logix5000.DataLog.ViewModel
{
	public interface IChangeInstrumentor {
		/// <summary>
		/// Unlike update and read, create takes no uid; the implementation shown passes 0.
		/// </summary>
		Logix5000DataLogInterop.ChangeObj GenerateCreateObj(string objectType, string propName, string value);
		Logix5000DataLogInterop.ChangeObj GenerateUpdateObj(uint uid, string objectType, string propName, string value);
		Logix5000DataLogInterop.ChangeObj GenerateReadObj(uint uid, string objectType, string propName, string value);
		void Send(Logix5000DataLogInterop.ChangeObj co);
	}
}

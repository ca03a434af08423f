using System;

namespace Sytemex.VideoConverter.ConversionCore
{
	/// <summary>
	/// Представляет собой лоигрровщик
	/// </summary>
	public interface ILogger
	{
		///<summary>
		///Пишет сообщение типа Info
		///</summary>
		///<param name="text">Текст сообщения</param>
		void WriteInfo(string text);

		///<summary>
		///Пишет сообщение типа Info
		///</summary>
		///<param name="text">Текст сообщения</param>
		///<param name="parameters">Параметры сообщения, которые будут вставлены вместо соответствующих
		///плейсхолдеров</param>
		void WriteInfo(string text, params object[] parameters);

		///<summary>
		///Пишет сообщение типа Info
		///</summary>
		///<param name="procedureName">Имя процедуры, в которой произошло событие</param>
		///<param name="text">Текст сообщения</param>
		void WriteInfo(string procedureName, string text);

		///<summary>
		///Пишет сообщение типа Info
		///</summary>
		///<param name="procedureName">Имя процедуры, в которой произошло событие</param>
		///<param name="text">Текст сообщения</param>
		///<param name="parameters">Параметры сообщения, которые будут вставлены вместо соответствующих
		///плейсхолдеров</param>
		void WriteInfo(string procedureName, string text, params object[] parameters);

		///<summary>
		///Пишет сообщение типа Warning
		///</summary>
		///<param name="procedureName">Имя процедуры, в которой произошло событие</param>
		///<param name="text">Текст сообщения</param>
		void WriteWarning(string procedureName, string text);

		///<summary>
		///Пишет сообщение типа Error
		///</summary>
		///<param name="procedureName">Имя процедуры, в которой произошло событие</param>
		///<param name="text">Текст сообщения</param>
		void WriteError(string procedureName, string text);

		///<summary>
		///Пишет сообщение типа Error
		///</summary>
		///<param name="procedureName">Имя процедуры, в которой произошло событие</param>
		///<param name="text">Текст сообщения</param>
		///<param name="exception">Исключение</param>
		void WriteError(string procedureName, string text, Exception exception);
	}
}

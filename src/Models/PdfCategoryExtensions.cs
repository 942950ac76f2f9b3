/*
 * Maps each PDFCategory to its display and matching data: folder names in four languages, an
 * emoji, a hex colour, its subcategories and classification keywords. Each of these is a static
 * switch table whose fallback arm serves Other and any unlisted value. FolderName picks one entry
 * from AllFolderNames by the current or a given language. MatchesFolder and FromFolderName go the
 * other way and turn a folder name back into a category. PdfFile is an empty record that takes all
 * its members and its Id-based equality from PDFFileModel.
 */
namespace PDFOrganizerWindows.Models
{
    public static class PdfCategoryExtensions
    {
        /// <summary>
        /// Each list holds one name per language in a fixed position, and FolderName reads it by
        /// the integer value of AppLanguage, so a new language needs a new entry in every arm, the
        /// fallback included. Some categories repeat a word across positions: Legal and Personal
        /// use the same English and Spanish spelling. This does no harm to matching, because
        /// MatchesFolder only asks whether any entry is equal.
        /// </summary>
        public static IReadOnlyList<string> AllFolderNames(this PDFCategory category)
        {
            // A collection expression builds a new list each time it is evaluated, so callers that
            // loop over categories, such as FromFolderName, allocate a fresh list per category on
            // every call.
            return category switch
            {
                PDFCategory.Finance => ["Финансы", "Finance", "Finanzen", "Finanzas"],
                PDFCategory.Legal => ["Юридические", "Legal", "Rechtliches", "Legal"],
                PDFCategory.Medical => ["Медицина", "Medical", "Medizin", "Medicina"],
                PDFCategory.Education => ["Обучение", "Education", "Bildung", "Educación"],
                PDFCategory.Personal => ["Персональные", "Personal", "Persönlich", "Personal"],
                PDFCategory.Work => ["Работа", "Work", "Arbeit", "Trabajo"],
                PDFCategory.Travel => ["Путешествия", "Travel", "Reisen", "Viajes"],
                PDFCategory.Tech => ["Книги", "Books", "Bücher", "Libros"],
                PDFCategory.Insurance => ["Страхование", "Insurance", "Versicherung", "Seguros"],
                _ => ["Другое", "Other", "Andere", "Otros"]
            };
        }

        /// <summary>
        /// Reads the language from the LocalizationManager singleton on every call and caches
        /// nothing, so the same category can return a different name after the language changes.
        /// </summary>
        public static string FolderName(this PDFCategory category)
            => category.FolderName(Services.LocalizationManager.Instance.CurrentLanguage);

        /// <summary>
        /// There is no range check, so a language whose integer value lies outside 0 to 3 throws on
        /// the index. For example, value 2 picks the third entry, which turns Finance into
        /// Finanzen.
        /// </summary>
        public static string FolderName(this PDFCategory category, Services.AppLanguage language)
            => category.AllFolderNames()[(int)language];

        public static string Emoji(this PDFCategory category) => category switch
        {
            PDFCategory.Finance   => "💰",
            PDFCategory.Legal     => "⚖\uFE0F",
            PDFCategory.Medical   => "🏥",
            PDFCategory.Education => "🎓",
            PDFCategory.Personal  => "👤",
            PDFCategory.Work      => "💼",
            PDFCategory.Travel    => "✈\uFE0F",
            PDFCategory.Tech      => "📚",
            PDFCategory.Insurance => "🛡\uFE0F",
            _                     => "📁"
        };

        /// <summary>CSS hex colour, e.g. "#1E3A5F"</summary>
        public static string ColorHex(this PDFCategory category) => category switch
        {
            PDFCategory.Finance   => "#4CAF50",
            PDFCategory.Legal     => "#2196F3",
            PDFCategory.Medical   => "#F44336",
            PDFCategory.Education => "#9C27B0",
            PDFCategory.Personal  => "#FF9800",
            PDFCategory.Work      => "#00BCD4",
            PDFCategory.Travel    => "#009688",
            PDFCategory.Tech      => "#795548",
            PDFCategory.Insurance => "#FFC107",
            _                     => "#757575"
        };

        /// <summary>Returns true when <paramref name="folderName"/> matches any language variant
        /// or the canonical English enum name.</summary>
        public static bool MatchesFolder(this PDFCategory category, string folderName)
        {
            // Null, empty and whitespace-only names never match, so no category claims a blank
            // folder name.
            if (string.IsNullOrWhiteSpace(folderName)) return false;
            // The comparison is ordinal and case-insensitive, with no trimming and no accent
            // folding. "FINANZEN" matches Finance, but " Finanzen" with a leading space does not,
            // and neither does "Educacion" without its accent. The second test also accepts the
            // enum identifier itself, so "tech" matches Tech, which none of its folder names would
            // do.
            return category.AllFolderNames().Any(name => string.Equals(name, folderName, StringComparison.OrdinalIgnoreCase))
                || string.Equals(category.ToString(), folderName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lists the PDFSubcategory values that belong to each category. Other and unlisted
        /// categories get an empty list, so callers must handle a category with no subcategories.
        /// No subcategory appears under two categories here, and PDFSubcategory.None is listed
        /// under none of them.
        /// </summary>
        public static IReadOnlyList<PDFSubcategory> Subcategories(this PDFCategory category) => category switch
        {
            PDFCategory.Finance => [
                PDFSubcategory.BankStatement, PDFSubcategory.Invoice, PDFSubcategory.TaxDocument,
                PDFSubcategory.Receipt, PDFSubcategory.LoanMortgage, PDFSubcategory.Salary, PDFSubcategory.Budget
            ],
            PDFCategory.Legal => [
                PDFSubcategory.Contract, PDFSubcategory.PowerOfAttorney, PDFSubcategory.CourtDocument,
                PDFSubcategory.License, PDFSubcategory.NotarialDocument, PDFSubcategory.Registration
            ],
            PDFCategory.Medical => [
                PDFSubcategory.Diagnosis, PDFSubcategory.LabResult, PDFSubcategory.Prescription,
                PDFSubcategory.Vaccination, PDFSubcategory.MedicalCertificate, PDFSubcategory.MedicalExam
            ],
            PDFCategory.Education => [
                PDFSubcategory.Diploma, PDFSubcategory.Certificate, PDFSubcategory.Transcript,
                PDFSubcategory.Coursework, PDFSubcategory.Lecture
            ],
            PDFCategory.Personal => [
                PDFSubcategory.Passport, PDFSubcategory.BirthCertificate, PDFSubcategory.Resume,
                PDFSubcategory.PersonalLetter, PDFSubcategory.Questionnaire, PDFSubcategory.Recommendation
            ],
            PDFCategory.Work => [
                PDFSubcategory.Report, PDFSubcategory.Presentation, PDFSubcategory.Project,
                PDFSubcategory.MeetingMinutes, PDFSubcategory.JobDescription, PDFSubcategory.BusinessStrategy
            ],
            PDFCategory.Travel => [
                PDFSubcategory.Ticket, PDFSubcategory.HotelBooking, PDFSubcategory.Visa,
                PDFSubcategory.BoardingPass, PDFSubcategory.TravelItinerary, PDFSubcategory.TourPackage
            ],
            PDFCategory.Tech => [
                PDFSubcategory.Novel, PDFSubcategory.Textbook, PDFSubcategory.ScientificBook,
                PDFSubcategory.Biography, PDFSubcategory.Encyclopedia, PDFSubcategory.ComicsManual
            ],
            PDFCategory.Insurance => [
                PDFSubcategory.LifeInsurance, PDFSubcategory.HealthInsurance, PDFSubcategory.CarInsurance,
                PDFSubcategory.PropertyInsurance, PDFSubcategory.TravelInsurance, PDFSubcategory.InsuranceClaim
            ],
            _ => []
        };

        /// <summary>
        /// Every list mixes Russian, German, English and Spanish terms, all lowercase, with
        /// specific phrases first and broader single words after. Some terms sit in more than one
        /// category, such as "certificate" under Medical and Education, "passport" under Personal
        /// and Travel, and "textbook" under Education and Tech. A single matching word therefore
        /// does not settle a category on its own. Other and unlisted categories have no keywords.
        /// </summary>
        public static IReadOnlyList<string> Keywords(this PDFCategory category) => category switch
        {
            PDFCategory.Finance => [
                "счёт", "инвойс", "налоговая декларация", "ипотека", "кредитный договор", "выписка", "квитанция",
                "rechnung", "kontoauszug", "steuererklärung", "hypothek", "gehaltsabrechnung",
                "invoice", "bank statement", "tax return", "mortgage", "payroll", "receipt",
                "factura", "extracto bancario", "declaración de impuestos", "hipoteca", "nómina",
                "банк", "налог", "платёж", "кредит", "зарплата", "бюджет", "баланс", "транзакция",
                "перевод", "вклад", "депозит", "штраф", "пенсия", "стипендия", "дивиденды", "акция",
                "облигация", "валюта", "кредитная карта", "счёт-фактура", "накладная",
                "bank", "steuer", "zahlung", "kredit", "gehalt", "budget", "saldo", "überweisung",
                "einzahlung", "strafe", "rente", "stipendium", "dividende", "aktie", "anleihe",
                "währung", "kreditkarte", "erlös", "buchführung",
                "bank", "tax", "payment", "credit", "salary", "budget", "balance", "transaction",
                "transfer", "deposit", "penalty", "pension", "scholarship", "dividend", "stock",
                "bond", "currency", "credit card", "revenue", "accounting",
                "banco", "impuesto", "pago", "crédito", "salario", "presupuesto", "saldo",
                "transacción", "transferencia", "depósito", "multa", "pensión", "beca",
                "dividendo", "acción", "bono", "moneda", "tarjeta de crédito", "ingresos", "contabilidad"
            ],
            PDFCategory.Legal => [
                "договор", "контракт", "доверенность", "судебное", "иск", "завещание", "нотариальный",
                "vertrag", "vereinbarung", "vollmacht", "klage", "testament", "notariell",
                "contract", "agreement", "power of attorney", "lawsuit", "will", "notary",
                "contrato", "acuerdo", "poder notarial", "demanda", "testamento", "notarial",
                "лицензия", "патент", "устав", "регистрация", "суд", "юрист", "адвокат",
                "lizenz", "patent", "satzung", "registrierung", "gericht", "anwalt",
                "license", "patent", "charter", "registration", "court", "lawyer",
                "licencia", "patente", "estatutos", "registro", "tribunal", "abogado"
            ],
            PDFCategory.Medical => [
                "диагноз", "рецепт", "анализ крови", "мрт", "узи", "прививка", "вакцина", "справка",
                "обследование",
                "diagnose", "rezept", "bluttest", "mrt", "ultraschall", "impfung", "impfstoff",
                "bescheinigung", "untersuchung",
                "diagnosis", "prescription", "blood test", "mri", "ultrasound", "vaccination",
                "vaccine", "certificate", "examination",
                "diagnóstico", "receta", "análisis de sangre", "resonancia", "ecografía",
                "vacunación", "vacuna", "certificado", "examen",
                "больница", "клиника", "врач", "лечение", "медицина", "лаборатория", "анализ", "результат",
                "krankenhaus", "klinik", "arzt", "behandlung", "medizin", "labor", "analyse", "ergebnis",
                "hospital", "clinic", "doctor", "treatment", "medical", "laboratory", "analysis", "result",
                "hospital", "clínica", "médico", "tratamiento", "medicina", "laboratorio", "análisis", "resultado"
            ],
            PDFCategory.Education => [
                "диплом", "аттестат", "сертификат", "транскрипт", "оценка", "курс", "учёба", "лекция",
                "учебник",
                "diplom", "zeugnis", "zertifikat", "transkript", "note", "kurs", "studium", "vorlesung",
                "lehrbuch",
                "diploma", "certificate", "transcript", "grade", "course", "study", "lecture", "textbook",
                "diploma", "certificado", "expediente", "nota", "curso", "estudio", "conferencia", "libro de texto",
                "университет", "школа", "образование", "экзамен", "обучение", "студент",
                "universität", "schule", "bildung", "prüfung", "ausbildung", "student",
                "university", "school", "education", "exam", "training", "student",
                "universidad", "escuela", "educación", "examen", "formación", "estudiante"
            ],
            PDFCategory.Personal => [
                "паспорт", "свидетельство о рождении", "резюме", "cv", "личное письмо", "анкета",
                "заявление", "рекомендация",
                "reisepass", "geburtsurkunde", "lebenslauf", "bewerbung", "persönlicher brief", "fragebogen",
                "antrag", "empfehlung",
                "passport", "birth certificate", "resume", "cv", "personal letter", "questionnaire",
                "application", "recommendation",
                "pasaporte", "certificado de nacimiento", "currículum", "carta personal", "cuestionario",
                "solicitud", "recomendación",
                "удостоверение", "водительские права", "личный", "идентификация", "семья",
                "ausweis", "führerschein", "persönlich", "identifikation", "familie",
                "id card", "driver's license", "personal", "identification", "family",
                "documento de identidad", "licencia de conducir", "personal", "identificación", "familia"
            ],
            PDFCategory.Work => [
                "отчёт", "презентация", "проект", "тз", "протокол", "совещание", "должностная инструкция",
                "стратегия", "бизнес",
                "bericht", "präsentation", "projekt", "lastenheft", "protokoll", "besprechung",
                "stellenbeschreibung", "strategie", "geschäft",
                "report", "presentation", "project", "specification", "minutes", "meeting",
                "job description", "strategy", "business",
                "informe", "presentación", "proyecto", "especificación", "acta", "reunión",
                "descripción del puesto", "estrategia", "negocio",
                "работа", "компания", "сотрудник", "задача", "план", "менеджмент",
                "arbeit", "firma", "mitarbeiter", "aufgabe", "plan", "management",
                "work", "company", "employee", "task", "plan", "management",
                "trabajo", "empresa", "empleado", "tarea", "plan", "gestión"
            ],
            PDFCategory.Travel => [
                "авиабилет", "посадочный талон", "виза", "бронирование", "отель", "маршрут", "тур",
                "путёвка",
                "flugticket", "bordkarte", "visum", "buchung", "hotel", "route", "tour", "reise",
                "flight ticket", "boarding pass", "visa", "booking", "hotel", "itinerary", "tour", "trip",
                "billete de avión", "tarjeta de embarque", "visado", "reserva", "hotel", "itinerario",
                "tour", "viaje",
                "путешествие", "поезд", "билет", "паспорт", "граница",
                "reise", "zug", "ticket", "pass", "grenze",
                "travel", "train", "ticket", "passport", "border",
                "viaje", "tren", "billete", "pasaporte", "frontera"
            ],
            PDFCategory.Tech => [
                "роман", "художественная", "учебник", "научная литература", "биография", "энциклопедия",
                "комикс", "манга",
                "roman", "belletristik", "lehrbuch", "wissenschaft", "biografie", "enzyklopädie", "comic",
                "manga",
                "novel", "fiction", "textbook", "scientific", "biography", "encyclopedia", "comic", "manga",
                "novela", "ficción", "libro de texto", "científico", "biografía", "enciclopedia", "cómic",
                "manga",
                "книга", "глава", "содержание", "издательство", "автор",
                "buch", "kapitel", "inhaltsverzeichnis", "verlag", "autor",
                "book", "chapter", "table of contents", "publisher", "author",
                "libro", "capítulo", "índice", "editorial", "autor"
            ],
            PDFCategory.Insurance => [
                "страховой полис", "осаго", "каско", "страхование жизни", "медицинская страховка",
                "автострахование", "страхование имущества", "туристическая страховка", "страховой случай",
                "versicherungspolice", "kfz-versicherung", "lebensversicherung", "krankenversicherung",
                "hausratversicherung", "reiseversicherung", "schadensfall",
                "insurance policy", "car insurance", "life insurance", "health insurance",
                "property insurance", "travel insurance", "insurance claim",
                "póliza de seguro", "seguro de coche", "seguro de vida", "seguro médico",
                "seguro de propiedad", "seguro de viaje", "reclamación de seguro",
                "страхование", "полис", "премия", "взнос", "компенсация",
                "versicherung", "police", "prämie", "beitrag", "entschädigung",
                "insurance", "policy", "premium", "contribution", "compensation",
                "seguro", "póliza", "prima", "contribución", "compensación"
            ],
            _ => []
        };

        /// <summary>
        /// Turns a folder name back into a category by testing each enum value with MatchesFolder
        /// and returning the first one that matches. If two categories ever shared a name, the one
        /// with the lower numeric value would win. For example, "Reisen" gives Travel, and an
        /// unknown name such as "Archive" falls through to Other.
        /// </summary>
        public static PDFCategory FromFolderName(this string folderName)
        {
            // Blank input returns Other at once, without scanning the enum.
            if (string.IsNullOrWhiteSpace(folderName)) return PDFCategory.Other;
            // Enum.GetValues returns the values ordered by their underlying numbers, and that
            // order decides which category wins a shared name.
            foreach (var cat in Enum.GetValues<PDFCategory>())
                if (cat.MatchesFolder(folderName)) return cat;
            return PDFCategory.Other;
        }
    }

    /// <summary>
    /// Adds no members, so a PdfFile has the same properties as PDFFileModel, and two PdfFile
    /// instances are equal when their Id values match.
    /// </summary>
    public record PdfFile : PDFFileModel
    {
    }
}
